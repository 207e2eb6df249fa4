/*
 * Keeps one lazily created shared context whose only state is a settable flag telling other code
 * whether it runs under unit tests.
 */
namespace App.Support
{
  internal sealed class ApplicationContext
  {
    #region Fields

    private static ApplicationContext _instance;

    #endregion

    #region Properties

    public static ApplicationContext Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new ApplicationContext();
        }

        return _instance;
      }
    }

    public bool IsUnitTesting { get; set; }

    #endregion
  }
}
