/*
 * Turns the results of correction actions into an XML report. ReportItem holds one action's name,
 * status, message and rule. ReportItemsWrapper copies an array of them into ReportItemWrapper
 * elements inside a CorrectActionsWrapper, which XmlSerializer writes as an Actions element with
 * solution, date and count attributes. The counts arrive as strings from the caller and are never
 * computed from the items.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Gui
{
    public sealed class ReportItem
    {
        private string actionName;
        private string status;
        private string message;
        /// <summary>
        /// No constructor sets this, so it stays null until the Passed setter is used.
        /// </summary>
        private string passed;
        private IRule rule;

        /// <summary>
        /// Status and message start empty and the rule is null.
        /// </summary>
        public ReportItem(string action)
            : this(action, string.Empty, string.Empty, default(IRule))
        {
        }

        public ReportItem(string action, IRule rule)
            : this(action, string.Empty, string.Empty, rule)
        {
        }

        public ReportItem(string action, string status, string message, IRule rule)
        {
            actionName = action;
            this.status = status;
            this.message = message;
            this.rule = rule;
        }

        public string Action
        {
            get { return actionName; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public string Passed
        {
            get { return passed; }
            set { passed = value; }
        }

        public IRule Rule
        {
            get { return rule; }
        }
    }

    /// <summary>
    /// IncludeInSchema = false leaves this type out of any XML schema generated for the serialized
    /// types.
    /// </summary>
    [XmlType("CodeItRightCorrectionReport", IncludeInSchema = false)]
    public sealed class ReportItemsWrapper
    {
        [XmlElement("Actions")]
        public CorrectActionsWrapper _actions = new CorrectActionsWrapper();

        public ReportItemsWrapper() { }

        public ReportItemsWrapper(
            string solutionName, ReportItem[] items,
            string total, string error, string success, string skipped)
        {
            // With a null items array, every field of _actions stays null, including Solution and
            // Date, because they are set only in this branch.
            if (items != null)
            {
                int length = items.Length;
                var wrappers = new ReportItemWrapper[length];

                for (int i = 0; i < length; i++)
                    wrappers[i] = new ReportItemWrapper(items[i]);

                _actions.Items = wrappers;
                _actions.Solution = solutionName;
                // The "G" pattern of the current culture makes the text depend on the machine, for
                // example short date followed by long time.
                _actions.Date = DateTime.Now.ToString("G", System.Globalization.CultureInfo.CurrentCulture);
                _actions.Total = total;
                _actions.Error = error;
                _actions.Success = success;
                _actions.Skipped = skipped;
            }
        }
    }

    [XmlRoot("Actions")]
    public sealed class CorrectActionsWrapper
    {
        [XmlAttribute("solution")]
        public string Solution;

        [XmlAttribute("date")]
        public string Date;

        [XmlAttribute("total")]
        public string Total;

        [XmlAttribute("error")]
        public string Error;

        [XmlAttribute("success")]
        public string Success;

        [XmlAttribute("skipped")]
        public string Skipped;

        /// <summary>
        /// Each array entry becomes a repeated Action element directly under Actions, with no extra
        /// wrapping element.
        /// </summary>
        [XmlElement("Action")]
        public ReportItemWrapper[] Items;
    }

    public sealed class ReportItemWrapper
    {
        [XmlElement("Name")]
        public string _name;

        [XmlElement("Status")]
        public string _status;

        [XmlElement("Message")]
        public string _message;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public ReportItemWrapper() { }

        /// <summary>
        /// item must not be null. Passed and Rule are not copied, so they never reach the report.
        /// </summary>
        public ReportItemWrapper(ReportItem item)
        {
            // Null strings become empty, so the Name, Status and Message elements are always
            // written.
            _name = item.Action ?? string.Empty;
            _status = item.Status ?? string.Empty;
            _message = item.Message ?? string.Empty;
        }
    }
}
