/*
 * Defines the XML-serializable shape of a violations report and builds it from analysis results.
 * ViolationsReportWrapper is the root type. Its constructor wraps each rule in a ViolationWrapper,
 * stamps the solution name and generation time, records profile and run settings as attributes,
 * sets baseline filtering from an optional date, and unpacks a four-slot exclusion array into
 * ExcludedWrapper. ExcludedWrapper creates a list wrapper only for each exclusion collection that
 * is present, and each list wrapper copies its items into an array with a matching count
 * attribute.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using System.Collections.Generic;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    /// <summary>
    /// XmlType sets the element name used for this type, and IncludeInSchema = false keeps it out
    /// of generated schemas. The attributes below carry run metadata, while the three child
    /// elements hold the report body.
    /// </summary>
    [XmlType("CodeItRightReport", IncludeInSchema = false)]
    public sealed class ViolationsReportWrapper
    {
        [XmlElement("BaselineFiltering")]
        public BaselineFilteringWrapper _baselineFiltering;
        [XmlElement("Violations")]
        public ViolationsWrapper _violations;
        [XmlElement("Excluded")]
        public ExcludedWrapper _excluded;
        [XmlAttribute("version")]
        public string _version = "2.0";
        [XmlAttribute("profile")]
        public string _profile = "";
        [XmlAttribute("severityThreshold")]
        public string _severityThreshold = "";
        [XmlAttribute("cirVersion")]
        public string _cirVersion = "";
        [XmlAttribute("analysisDuration")]
        public string _analysisDuration = "";

        /// <summary>
        /// The parameterless constructors on these wrappers exist for XmlSerializer, which needs
        /// one to create instances.
        /// </summary>
        public ViolationsReportWrapper()
        {
        }

        /// <summary>
        /// Violations, solution name and date are filled only when rules is non-null; otherwise the
        /// Violations element is written empty. The date uses the general "G" pattern in the
        /// current culture, so its text varies by locale.
        /// </summary>
        public ViolationsReportWrapper(string solutionName, string reportFileName, RulesCollection rules, string currentProfile, string severityThreshold, string cirVersion, string analysisDuration, ICollection excludesArray, DateTime? analyzeAfter)
        {
            _violations = new ViolationsWrapper();

            if (rules != null)
            {
                int ruleCount = rules.Count;
                ViolationWrapper[] violations = new ViolationWrapper[ruleCount];

                for (int i = 0; i < ruleCount; i++)
                {
                    violations[i] = new ViolationWrapper(reportFileName, rules[i]);
                }

                _violations.Violations = violations;
                _violations.Solution = solutionName;
                _violations.Date = DateTime.Now.ToString("G", System.Globalization.CultureInfo.CurrentCulture);
            }

            _profile = currentProfile;
            _severityThreshold = severityThreshold;
            _cirVersion = cirVersion;
            _analysisDuration = analysisDuration;
            _baselineFiltering = new BaselineFilteringWrapper();

            // Baseline filtering is always created. It is enabled only when analyzeAfter has a
            // value, and the date is then written in the culture-independent yyyy-MM-dd form.
            if (analyzeAfter.HasValue)
            {
                if (analyzeAfter.HasValue)
                {
                    _baselineFiltering.EnableAnalyzeFilesAfter = true;
                    _baselineFiltering.AnalyzeFilesAfter = analyzeAfter.Value. ToString("yyyy-MM-dd");
                }
            }

            RulesCollection excludedViolations = null;
            RulesCollection excludedRules = null;
            FileCollection excludedFiles = null;
            ProjectCollection excludedProjects = null;

            // excludesArray must be an object[] with at least four slots, in the order excluded
            // violations, excluded rules, excluded files, excluded projects. Any other collection
            // type leaves all four null, and a slot holding the wrong type becomes null through
            // the as cast.
            if (excludesArray != null)
            {
                object[] excludedObjects = excludesArray as object[];

                if (excludedObjects != null)
                {
                    excludedViolations = excludedObjects[0] as RulesCollection;
                    excludedRules = excludedObjects[1] as RulesCollection;
                    excludedFiles = excludedObjects[2] as FileCollection;
                    excludedProjects = excludedObjects[3] as ProjectCollection;
                }
            }

            // Null collections are allowed here; ExcludedWrapper simply leaves the matching
            // elements out.
            _excluded = new ExcludedWrapper(excludedViolations, excludedRules, excludedFiles, excludedProjects);
        }
    }

    [XmlRoot("Violations")]
    public sealed class ViolationsWrapper
    {
        [XmlAttribute("solution")]
        public string Solution;
        [XmlAttribute("date")]
        public string Date;
        [XmlElement("Violation")]
        public ViolationWrapper[] Violations;

        public ViolationsWrapper()
        {
        }
    }
    
    /// <summary>
    /// Serializes an index attribute with one CorrectDescription element per string.
    /// </summary>
    [XmlRoot("CorrectDescriptions")]
    public sealed class CorrectDescriptionsWrapper
    {
        [XmlAttribute("index")]
        public string Index;
        [XmlElement("CorrectDescription")]
        public string[] CorrectDescriptions;

        public CorrectDescriptionsWrapper()
        {
        }
    }

    public sealed class ExcludedWrapper
    {
        [XmlElement("Projects")]
        public ExcludedProjectsWrapper Projects;

        [XmlElement("Files")]
        public ExcludedFilesWrapper Files;

        [XmlElement("Rules")]
        public ExcludedRulesWrapper Rules;

        [XmlElement("Violations")]
        public ExcludedViolationsWrapper Violations;

        public ExcludedWrapper()
        {
        }

        /// <summary>
        /// Each child is created only for a non-null collection. The serializer omits null fields,
        /// so an exclusion kind that is absent produces no element.
        /// </summary>
        public ExcludedWrapper(RulesCollection excludedViolations, RulesCollection excludedRules,
            FileCollection excludedFiles, ProjectCollection excludedProjects)
        {
            if (excludedViolations != null)
            {
                Violations = new ExcludedViolationsWrapper(excludedViolations);
            }

            if (excludedRules != null)
            {
                Rules = new ExcludedRulesWrapper(excludedRules);
            }

            if (excludedFiles != null)
            {
                Files = new ExcludedFilesWrapper(excludedFiles);
            }

            if (excludedProjects != null)
            {
                Projects = new ExcludedProjectsWrapper(excludedProjects);
            }
        }
    }

    public sealed class ExcludedProjectsWrapper
    {
        [XmlAttribute("count")]
        public int Count;
        [XmlElement("Project")]
        public ExcludedProjectWrapper[] Project;

        public ExcludedProjectsWrapper()
        {
        }

        /// <summary>
        /// Count comes from the collection and sizes the array, so the count attribute equals the
        /// number of Project elements. A null collection leaves Count at zero and writes no Project
        /// elements.
        /// </summary>
        public ExcludedProjectsWrapper(ProjectCollection projects)
        {
            if (projects != null)
            {
                Count = projects.Count;
                Project = new ExcludedProjectWrapper[Count];

                for (int i = 0; i < Count; i++)
                {
                    Project[i] = new ExcludedProjectWrapper(projects[i]);
                }
            }
        }
    }

    public sealed class ExcludedFilesWrapper
    {
        [XmlAttribute("count")]
        public int Count;
        [XmlElement("File")]
        public ExcludedFileWrapper[] File;

        public ExcludedFilesWrapper()
        {
        }

       /// <summary>
       /// Follows the same pattern as the projects list: one ExcludedFileWrapper per file, with the
       /// count attribute equal to the array length.
       /// </summary>
       public ExcludedFilesWrapper(FileCollection files)
        {
            if (files != null)
            {
                Count = files.Count;
                File = new ExcludedFileWrapper[Count];

                for (int i = 0; i < Count; i++)
                {
                    File[i] = new ExcludedFileWrapper(files[i]);
                }
            }
        }
    }
}
