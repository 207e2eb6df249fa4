using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

/// <summary>
/// Contains the information if a proxy validation was successful.
/// </summary>
public class ProxyValidationResult
{
    /// <summary>
    /// A ProxyValidationResult instance indicating a successfull validation.
    /// </summary>
    public static readonly ProxyValidationResult Success =
        new ProxyValidationResult(null, SettingValidationResult.Success);

    /// <summary>
    /// Taken from the settings result at construction, so it always agrees with that result.
    /// </summary>
    private readonly bool m_bValidationSuccessful;

    /// <summary>
    /// Gets whether the validation was successful.
    /// </summary>
    /// <value>Indicates whether the validation was successful.</value>
    public bool ValidationSuccessful
    {
        get
        {
            return m_bValidationSuccessful;
        }
    }

    /// <summary>
    /// Null for the shared success instance.
    /// </summary>
    private readonly Setting? m_objSetting;

    /// <summary>
    /// Gets the erroneous setting.
    /// </summary>
    /// <value>The erroneous setting.</value>
    public Setting? Setting
    {
        get
        {
            return m_objSetting;
        }
    }

    private readonly SettingValidationResult m_objSettingValidationResult;

    /// <summary>
    /// Gets the result returned by the settings validation.
    /// </summary>
    /// <value>The result returned by the settings validation.</value>
    public SettingValidationResult SettingValidationResult
    {
        get
        {
            return m_objSettingValidationResult;
        }
    }

    /// <summary>
    /// Initializes a new instance of the ProxyValidationResult class.
    /// </summary>
    /// <param name="setting">The erroneous setting.</param>
    /// <param name="settingValidationResult">The result returned by the settings validation.</param>
    public ProxyValidationResult(Setting? setting, SettingValidationResult settingValidationResult)
    {
        // Success follows the settings result alone; the setting does not affect it.
        m_bValidationSuccessful = settingValidationResult.ValidationSuccessful;
        m_objSetting = setting;
        m_objSettingValidationResult = settingValidationResult;
    }
}
