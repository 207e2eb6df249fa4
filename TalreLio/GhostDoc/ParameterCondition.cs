using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System;

/// <summary>
/// Represents a condition how the parameter's type and name needs to match.
/// </summary>
public class ParameterCondition : MatchConditionAnd, ICloneable
{
    /// <summary>
    /// The trailing spaces are part of the prefixes checked by FromString and written by ToString.
    /// </summary>
    private const string TypePrefix = "type ";
    private const string NamePrefix = "name ";

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
        // Only when both conditions are Any is the short form used; FromString maps it back to two
        // Any conditions.
        if(FirstCondition.Kind == MatchConditionKind.Any && SecondCondition.Kind == MatchConditionKind.Any)
        {
            return "<any>";
        }
        else
        {
            return string.Format("{0}{1}, {2}{3}", TypePrefix, FirstCondition.ToString(), NamePrefix,
                SecondCondition.ToString());
        }
    }

    /// <summary>
    /// Creates a new ParameterCondition object from a string.
    /// </summary>
    /// <param name="text">The text to create the ParameterCondition object from.
    /// Must not be <see langword="null"/>.</param>
    /// <returns>The created ParameterCondition object.</returns>
    public static ParameterCondition FromString(string text)
    {
        string t = text.Trim();
        if(t == "<any>")
            return new ParameterCondition();

        string wrongFormatError = "Wrong format of text to be converted to ParameterCondition instance: " + text;

        // Split on every comma, so a comma inside a quoted match text gives more than two parts
        // and the format is rejected.
        string[] items = t.Split(',');
        if(items.Length != 2)
            throw new InvalidOperationException(wrongFormatError);

        string typeItem = items[0].Trim();
        if(!typeItem.StartsWith(TypePrefix))
            throw new InvalidOperationException(wrongFormatError);

        string nameItem = items[1].Trim();
        if(!nameItem.StartsWith(NamePrefix))
            throw new InvalidOperationException(wrongFormatError);

        // Text after the prefix must itself be a MatchCondition string such as "equals 'x'".
        MatchCondition firstCondition = MatchCondition.FromString(typeItem.Substring(TypePrefix.Length));
        MatchCondition secondCondition = MatchCondition.FromString(nameItem.Substring(NamePrefix.Length));
        ParameterCondition condition = new ParameterCondition(firstCondition, secondCondition);

        return condition;
    }

    /// <summary>
    /// Matches the specified parameter description against this instance.
    /// </summary>
    /// <param name="args">The input parameter description.</param>
    /// <returns>Indicates whether the input is a match with this instance.</returns>
    public bool Match(ParameterRuleArgs args)
    {
        // The type is matched through TypeName and the name through the second condition; the name
        // is only checked when the type matches.
        return TypeName.IsMatch(args.TypeName, this.FirstCondition) &&
            this.SecondCondition.Match(args.Name.Name);
    }

    /// <summary>
    /// Gets the condition of the parameter's type.
    /// </summary>
    public MatchCondition TypeCondition
    {
        get
        {
            return FirstCondition;
        }
    }

    /// <summary>
    /// Gets the condition of the parameter's name.
    /// </summary>
    public MatchCondition NameCondition
    {
        get
        {
            return SecondCondition;
        }
    }

    /// <summary>
    /// Creates another ParameterCondition instance which is
    /// a copy of the current.
    /// </summary>
    /// <returns>The new ParameterCondition instance.</returns>
    public object Clone()
    {
        return new ParameterCondition(this);
    }

    /// <summary>
    /// Initializes a new instance of the ParameterCondition class.
    /// </summary>
    public ParameterCondition()
    {
    }

    /// <summary>
    /// Initializes a new instance of the ParameterCondition class that is a copy
    /// of the specified ParameterCondition.
    /// </summary>
    /// <param name="parameterCondition">The instance to copy.</param>
    public ParameterCondition(ParameterCondition parameterCondition) :
        base(parameterCondition)
    {
    }

    /// <summary>
    /// Initializes a new instance of the ParameterCondition class.
    /// </summary>
    /// <param name="firstCondition">The first match condition.</param>
    /// <param name="secondCondition">The second match condition</param>
    public ParameterCondition(MatchCondition firstCondition, MatchCondition secondCondition) :
        base(firstCondition, secondCondition)
    {
    }
}
