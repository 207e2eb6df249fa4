using System;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Adapters
{
    /// <summary>
    /// Adapter class for wrapping the StyleCop violation event args, which we can't normally use, 
    /// because of the wrapped internal StyleCop.Violation class.
    /// </summary>
    public sealed class ViolationEventArgsAdapter : IScope
    {
        /// <summary>
        /// Gets or sets the project file.
        /// </summary>
        public IProjectFile ProjectFile { get; set; }

        /// <summary>
        /// Returns the StyleCop rule category.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Returns the StyleCop rule ID.
        /// </summary>
        public string RuleId { get; private set; }

        /// <summary>
        /// Returns the violation message.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Returns the violation description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Returns whether the violation is considered a warning.
        /// </summary>
        public bool IsWarning { get; private set; }

        /// <summary>
        /// Returns whether the violation has a location in the document or only a line number.
        /// </summary>
        public bool HasLocation { get; private set; }

        /// <summary>
        /// Returns the violation line number.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Returns the violation order tag.
        /// </summary>
        public int OrderTag { get; private set; }

        /// <summary>
        /// Returns the violation region in the document, if available.
        /// </summary>
        public IRegion Region { get; set; }

        /// <summary>
        /// Returns the type of element the violation is in, if available.
        /// </summary>
        public Type ElementType { get; private set; }

        /// <summary>
        /// Returns the violation element region, if available.
        /// </summary>
        public IRegion ElementRegion { get; private set; }

        /// <summary>
        /// Returns the original code element instance from which was produced the event args.
        /// </summary>
        public object OriginalCodeElement { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViolationEventArgsAdapter" /> class.
        /// </summary>
        /// <param name="category">Rule category.</param>
        /// <param name="ruleId">Rule ID.</param>
        /// <param name="message">Message.</param>
        /// <param name="description">Description.</param>
        /// <param name="isWarning">Is warning.</param>
        /// <param name="hasLocation">Has location.</param>
        /// <param name="orderTag">Order tag.</param>
        /// <param name="lineNumber">Line number.</param>
        /// <param name="region">Document region.</param>
        /// <param name="elementRegion">Element region.</param>
        /// <param name="originalElement">Original code element object instance.</param>
        /// <param name="originalElementType">Original element type.</param>
        private ViolationEventArgsAdapter(string category, string ruleId, string message, string description,
            bool isWarning, bool hasLocation, int orderTag,
            int lineNumber, IRegion region, IRegion elementRegion, object originalElement, Type originalElementType)
        {
            this.Category = category;
            this.RuleId = ruleId;
            this.Message = message;
            this.Description = description;
            this.IsWarning = isWarning;
            this.HasLocation = hasLocation;
            this.OrderTag = orderTag;
            this.Region = region;
            this.ElementRegion = elementRegion;
            this.ElementType = originalElementType;
            this.OriginalCodeElement = originalElement;
            this.LineNumber = lineNumber;
        }

        /// <summary>
        /// Check whether the given region is in the violation region.
        /// </summary>
        /// <param name="region">Region to check.</param>
        /// <returns>Returns whether the given region is in the violation region.</returns>
        internal bool IsWithinRegion(IRegion region)
        {
            // Violations with a location are matched by character offsets, the others only by
            // line. In both cases the given region must fully enclose the violation, so partial
            // overlap returns false.
            if(this.HasLocation)
            {
                // Assumes Region is non-null whenever HasLocation is true; Create sets HasLocation
                // only when a StyleCop location object exists.
                if(region.StartOffset <= this.Region.StartOffset) {
                    if(region.EndOffset >= this.Region.EndOffset) {
                        return true;
                    }
                }
            }
            else
            {
                // Inclusive line bounds, for example a region spanning lines 10 to 12 contains a
                // violation on line 10, 11 or 12.
                if(region.StartLine <= this.LineNumber) {
                    if(region.EndLine >= this.LineNumber) {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Create a violation event args adapter object from a violation type.
        /// Key conversion magic for using the externally referenced 'StyleCop.Violation' and 'StyleCop.ViolationEventArgs' objects, 
        /// that would normally be impossible, because of the internal object references.
        /// </summary>
        /// <param name="styleCopViolation">StyleCop.Violation object.</param>
        /// <returns>Returns a new violation event args adapter object, usable by our plugin.</returns>
        public static ViolationEventArgsAdapter Create(object styleCopViolation)
        {
            // Every member is read by name through reflection, so a renamed or missing StyleCop
            // property makes GetProperty return null and the following GetValue throws
            // NullReferenceException.
            Type violationType = styleCopViolation.GetType();

            var propertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            // ViolationEventArgs -> Violation -> Rule
            object violation = violationType.GetProperty("Violation", propertyFlags).GetValue(styleCopViolation, null);
            // The Rule type is taken from the runtime object, not the declared property type, so
            // properties are found on the concrete class.
            Type violationObjectType = violation.GetType();
            object violationRule = violationObjectType.GetProperty("Rule", propertyFlags).GetValue(violation, null);
            Type violationRuleType = violationRule.GetType();

            Type violationLocationType = null;
            // Location may be null for violations reported by line only. That null drives both
            // HasLocation and the line-based region fallback.
            object violationLocation = violationType.GetProperty("Location", propertyFlags).GetValue(styleCopViolation, null);
            if(violationLocation != null)
                violationLocationType = violationLocation.GetType();

            Type elementType = null;
            IRegion elementRegion = null;
            // The element is optional. Any failure reading its type or region is swallowed,
            // leaving elementType and elementRegion null, so one bad element does not stop the
            // violation from being reported.
            object codeElement = violationType.GetProperty("Element", propertyFlags).GetValue(styleCopViolation, null);
            if(codeElement != null) {
                try {
                    elementType = codeElement.GetType();
                    elementRegion = NewRegion(elementType, codeElement);
                } catch(Exception) {
                }
            }

            // LineNumber is read straight from the event args and must exist there; no fallback is
            // attempted.
            int lineNumber = GetTextLocationViolationLineNumber(violationType, styleCopViolation);

            // The argument order must match the private constructor exactly: isWarning,
            // hasLocation, orderTag, then lineNumber. The same line number is passed in both
            // integer positions.
            return new ViolationEventArgsAdapter(GetRuleCategory(violationRuleType, violationRule),
                                                GetRuleId(violationRuleType, violationRule), GetViolationMessage(violationType, styleCopViolation), 
                                                GetRuleDescription(violationRuleType, violationRule), GetRuleIsWarning(violationRuleType, violationRule), 
                                                violationLocation != null, lineNumber, lineNumber, NewRegion(violationType, styleCopViolation, violationLocationType, violationLocation), 
                                                elementRegion, styleCopViolation, elementType);
        }
        
        /// <summary>
        /// Creates a new region, either from a source location or from the line number of the instance.
        /// </summary>
        /// <param name="type">type of the member instance that provides us the values</param>
        /// <param name="instance">the member instance that provides us the values</param>
        /// <param name="sourceType">type of the location instance that provides us the values</param>
        /// <param name="sourceInstance">the location instance that provides us the values</param>
        /// <param name="operationResult">additional values, not used</param>
        /// <returns>returns a new region, or null if none could be determined</returns>
        private static IRegion NewRegion(Type type, object instance, Type sourceType = null, object sourceInstance = null, params object[] operationResult)
        {
            var members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            // A non-null location gives a precise start and end span. Without one, the region
            // falls back to the instance's LineNumber property.
            if (sourceInstance != null)
            {
                // StartPoint and EndPoint must both be non-null here; a null point throws on
                // GetType.
                object startPoint = sourceType.GetProperty("StartPoint", members).GetValue(sourceInstance, null);
                Type startPointType = startPoint.GetType();

                object endPoint = sourceType.GetProperty("EndPoint", members).GetValue(sourceInstance, null);
                Type endPointType = endPoint.GetType();

                // Each point supplies a line, a column on that line and an absolute Index. All
                // three are passed on as they are: the violation's own location already counts
                // the column from 1 (StyleCop's Violation adds one to the location it is given).
                int startLinenumber = (int)startPointType.GetProperty("LineNumber", members).GetValue(startPoint, null);
                int startIndexOnLine = (int)startPointType.GetProperty("IndexOnLine", members).GetValue(startPoint, null);
                int startIndex = (int)startPointType.GetProperty("Index", members).GetValue(startPoint, null);

                int endLinenumber = (int)endPointType.GetProperty("LineNumber", members).GetValue(endPoint, null);
                int endIndexOnLine = (int)endPointType.GetProperty("IndexOnLine", members).GetValue(endPoint, null);
                int endIndex = (int)endPointType.GetProperty("Index", members).GetValue(endPoint, null);

                // The parser service is resolved from the global service manager on every call, so
                // it must be registered before violations are converted.
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                return parserService.CreateRegion(startLinenumber, startIndexOnLine,
                    startIndex, endLinenumber, endIndexOnLine, endIndex);
                
            }
            else
            {
                // Types without a public LineNumber property, such as some code elements, produce
                // no region and null is returned.
                PropertyInfo line = type.GetProperty("LineNumber", members);
                if (line != null)
                {
                    int linenumber = (int)line.GetValue(instance, null);

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    // Line-only region: columns 1 to 2 on the same line with -1 for both absolute
                    // offsets. For line 42 it is (42, 1, -1, 42, 2, -1), so offset-based matching
                    // is not meaningful for it.
                    return parserService.CreateRegion(linenumber, 1, -1, linenumber, 2, -1);
                }
            }

            // Reached when neither a location nor a LineNumber property exists.
            return null;
        }

        /// <summary>
        /// Get the Code.Violation end offset of the text.
        /// </summary>
        /// <param name="type">StyleCop.Violation type.</param>
        /// <param name="code">StyleCop.Violation property object instance.</param>
        /// <returns>Returns the end offset, or 0 if there is no instance.</returns>
        private static int GetTextLocationEndOffset(Type type, object code)
        {
            // A missing location object yields 0 rather than throwing.
            if(code == null) return 0;
            object endPoint = type.GetProperty("EndPoint", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
            return (int)endPoint.GetType().GetProperty("Index", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(endPoint, null);
        }

        /// <summary>
        /// Get the Code.Violation start offset of the text.
        /// </summary>
        /// <param name="type">StyleCop.Violation type.</param>
        /// <param name="code">StyleCop.Violation property object instance.</param>
        /// <returns>Returns the start offset, or 0 if there is no instance.</returns>
        private static int GetTextLocationStartOffset(Type type, object code)
        {
            if(code == null) return 0;
            object startPoint = type.GetProperty("StartPoint",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
            return (int)startPoint.GetType().GetProperty("Index",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(startPoint, null);
        }

        /// <summary>
        /// Get the Code.Violation line number the text is on.
        /// </summary>
        /// <param name="type">StyleCop.Violation type.</param>
        /// <param name="code">StyleCop.Violation property object instance.</param>
        /// <returns>Returns the line number.</returns>
        private static int GetTextLocationViolationLineNumber(Type type, object code)
        {
            // The cast assumes an int property; a different property type throws
            // InvalidCastException.
            return (int)type.GetProperty("LineNumber", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
        }

        /// <summary>
        /// Get the Rule pass or report warning violation flag.
        /// </summary>
        /// <param name="type">Code.Violation type.</param>
        /// <param name="code">Code.Violation property object instance.</param>
        /// <returns>Returns the warning flag.</returns>
        private static bool GetRuleIsWarning(Type type, object code)
        {
            return (bool)type.GetProperty("Warning", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
        }

        /// <summary>
        /// Get the Rule description.
        /// </summary>
        /// <param name="type">Code.Violation type.</param>
        /// <param name="code">Code.Violation property object instance.</param>
        /// <returns>Returns the description.</returns>
        private static string GetRuleDescription(Type type, object code)
        {
            return (string)type.GetProperty("Description", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
        }

        /// <summary>
        /// Get the Rule category.
        /// </summary>
        /// <param name="type">Code.Violation type.</param>
        /// <param name="code">Code.Violation property object instance.</param>
        /// <returns>Returns the category.</returns>
        private static string GetRuleCategory(Type type, object code)
        {
            // The rule's Namespace is used as the category string.
            string value = (string)type.GetProperty("Namespace", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);

            //to support new category namespace name:
            if(value != null) {
                // Strings no longer than "CSharp." are left unchanged.
                if(value.Length > "CSharp.".Length) {
                    // Removal happens only when "CSharp." appears after the first character, so a
                    // value that starts with it is kept as is.
                    if(value.IndexOf("CSharp.", 0) > 0) {
                        // Removes every occurrence, for example
                        // "Microsoft.StyleCop.CSharp.DocumentationRules" becomes
                        // "Microsoft.StyleCop.DocumentationRules".
                        value = value.Replace("CSharp.", string.Empty);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Get the Rule check Id.
        /// </summary>
        /// <param name="type">Code.Violation type.</param>
        /// <param name="code">Code.Violation property object instance.</param>
        /// <returns>Returns the check Id.</returns>
        private static string GetRuleId(Type type, object code)
        {
            return (string)type.GetProperty("CheckId", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
        }

        /// <summary>
        /// Get the Violation message.
        /// </summary>
        /// <param name="type">Code.Violation type.</param>
        /// <param name="code">Code.Violation property object instance.</param>
        /// <returns>Returns the message.</returns>
        private static string GetViolationMessage(Type type, object code)
        {
            return (string)type.GetProperty("Message", 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(code, null);
        }

    }
}
