/*
 * Loads the baseline filter settings from the data service once, in the constructor, so each
 * instance is a snapshot ready for XML serialization. Each public field is written as an element
 * of the same name. Later changes to the stored settings do not reach an existing instance.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class BaselineFilteringWrapper
    {
        [XmlElement("EnableAnalyzeFilesAfter")]
        public bool EnableAnalyzeFilesAfter;

        [XmlElement("AnalyzeFilesAfter")]
        public string AnalyzeFilesAfter;

        [XmlElement("AnalyzeOpenedFiles")]
        public bool AnalyzeOpenedFiles;

        [XmlElement("AnalyzeCheckedOutFiles")]
        public bool AnalyzeCheckedOutFiles;

        public BaselineFilteringWrapper()
        {
            try
            {
                ICRDataService dataService = (ICRDataService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ICRDataService));
                EnableAnalyzeFilesAfter = dataService.GetProperty("EnableAnalyzeFilesAfter", false);
                if (EnableAnalyzeFilesAfter)
                {
                    DateTime defaultValue = DateTime.Today;
                    DateTime property = (DateTime)dataService.GetProperty("AnalyzeFilesAfter", defaultValue.AddDays(-1d));

                    // A stored date equal to today leaves AnalyzeFilesAfter null, so no element is
                    // written. With no stored date the default is yesterday, and that date is
                    // written.
                    if (property != DateTime.Today)
                    {
                        AnalyzeFilesAfter = property.ToString("yyyy-MM-dd");
                    }
                }
                AnalyzeOpenedFiles = dataService.GetProperty("AnalyzeOpenedFiles", false);
                AnalyzeCheckedOutFiles = dataService.GetProperty("AnalyzeCheckedOutFiles", false);
            }
            catch (Exception exception)
            {
                // Any failure, including a missing service, is logged and not rethrown. Fields not
                // yet read keep their defaults of false or null.
                UnhandledExceptionManager.LogExceptionHandler("BaselineFilteringWrapper->ctor. ", exception);
            }
        }
    }
}
