/*
 * Runs a code analysis or metrics pass over a solution or project from the command line and writes
 * the outcome as an XML report, which can then be turned into HTML and mailed. Main wraps
 * RunCommandLine. RunCommandLine pre-scans the raw arguments for the quiet and gRunStyleCop
 * switches and prints a banner. It then parses switches through ParseSwitches and ParseSwitch and
 * validates them. Finally it drives VsPackage and the registered services in a fixed order:
 * initialize, load exclusions, analyze or measure, export, transform, unload. Static fields carry
 * state between these steps: gIsConsole silences Print, gRunStyleCop is pushed into a property for
 * the analysis, and gReturnCode becomes the process exit code.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

using TalreLio.CodeItRight;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.CodeMetrics;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace CommandLine {
	/// <summary>
	/// Command-line entry point that runs the analysis and writes the reports.
	/// </summary>
	internal sealed class CommandLineProgram {
		#region Enums

		/// <summary>
		/// Failure codes are negative, and a successful analysis does not use Success.
		/// RunCommandLine returns the violation count instead, so a positive exit code is a count,
		/// capped at 30000.
		/// </summary>
		private enum ExitCode {
			Success = 0,
			UsageError = -1,
			InvalidArgument = -2,
			NoSolution = -3,
			AnalysisFailed = -4,
			MetricsFailed = -5,
			ReportFailed = -6,
			LicenseExpired = -7,
			UnexpectedError = -8
		}

		#endregion Enums

		#region DLL Imports

		[DllImport("Kernel32.dll")]
		static extern bool AllocConsole();

		/// <summary>
		/// GetConsoleWindow, FreeConsole and CloseWindow are called only by the quiet-mode pre-scan
		/// in RunCommandLine, which releases the console and minimizes its window.
		/// </summary>
		[DllImport("Kernel32.dll")]
		static extern IntPtr GetConsoleWindow();

		[DllImport("user32.dll")]
		static extern bool CloseWindow(IntPtr hWnd);

		[DllImport("Kernel32.dll")]
		static extern bool FreeConsole();

		#endregion DLL Imports

		#region Fields

		/// <summary>
		/// True only after a quiet switch is seen; while it is true, both Print overloads write
		/// nothing.
		/// </summary>
		static bool gIsConsole = false;
		/// <summary>
		/// Main returns this as the process exit code; the exit paths of RunCommandLine store an
		/// ExitCode value or the capped violation count here.
		/// </summary>
		static int gReturnCode = 0;

		/// <summary>
		/// Set by the pre-scan for /l, -l, /runStyleCop or -runStyleCop, and written into the
		/// RunStyleCopPlugin property only while the analysis runs.
		/// </summary>
		static bool gRunStyleCop = false;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// All members are static; Main never creates an instance.
		/// </summary>
		public CommandLineProgram() {
		}

		#endregion

		#region Methods

		/// <summary>
		/// Main entry point of cmd.
		/// </summary>
		[STAThread]
		static int Main( string[] args ) {
			try {
				UnhandledExceptionManager.InitUnhandledExceptionManager();
				// RunCommandLine receives args as its user data, and CleanupCommandLine runs even
				// if RunCommandLine throws. Anything that escapes both is logged here and the
				// process still exits with gReturnCode.
				// The same try/cleanup pair as RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup, which
				// Mono implements as a no-op (nothing would run there).
				bool exceptionThrown = true;
				try {
					RunCommandLine(args);
					exceptionThrown = false;
				} finally {
					CleanupCommandLine(args, exceptionThrown);
				}
			} catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(ex);
				// Written with Console.WriteLine rather than Print, so it appears even in quiet
				// mode.
				Console.WriteLine(ex);
			}
			// Stays 0 when RunCommandLine returns without assigning it.
			return gReturnCode;
		}

		/// <summary>
		/// Called from the finally block in Main with the same argument array and with whether
		/// RunCommandLine threw; its body is empty.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[ReliabilityContract (Consistency.MayCorruptInstance, Cer.Success)]
		private static void CleanupCommandLine(
		   Object userDataObj,
		   bool exceptionThrown) {
		}

		/// <summary>
		/// Does all the work and reports the outcome only through gReturnCode; failure branches
		/// print a message and return instead of throwing. Order matters here. The quiet pre-scan
		/// must run before the banner, arguments are screened and parsed before any service is
		/// touched, and VsPackage.Initialize runs before the services are queried.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RunCommandLine(
		   Object userDataObj) {
			// Filled only by DateTime.TryParseExact for the dateAfter switch.
			DateTime argumentDate;
			// Becomes the exit code on success. It holds the number of violations found, or 0 for
			// a metrics run, a lone rule update, or an analysis that returned no result.
			int returnValue = 0;
			string[] args = userDataObj as string[];
			// Reached when userDataObj is not a string array.
			if (args == null) {
				Console.WriteLine("args is Nothing");
				gReturnCode = (int)ExitCode.UsageError;
				return;
			}
			try {
				int length = args.Length;
				// This pre-scan runs before anything is printed, so quiet mode can detach the
				// console before the banner appears. It scans every argument, so both the quiet
				// and StyleCop switches set their flags here.
				for (int i = 0; i < length; i++) {
					// Each argument is trimmed and compared whole, ignoring case, so '/Q' and
					// '-QUIET' match but '/q:yes' does not.
					string key = args[i].Trim();
					if ((string.Compare(key, "/q", true, CultureInfo.InvariantCulture) == 0) || (string.Compare(key, "/quiet", true, CultureInfo.InvariantCulture) == 0) || (string.Compare(key, "-q", true, CultureInfo.InvariantCulture) == 0) || (string.Compare(key, "-quiet", true, CultureInfo.InvariantCulture) == 0)) {
						gIsConsole = true;
						IntPtr consoleWindow = CommandLineProgram.GetConsoleWindow();
						// The Win32 results are not checked; from here on gIsConsole keeps Print
						// silent.
						bool flag = CommandLineProgram.FreeConsole();
						bool flag2 = CommandLineProgram.CloseWindow(consoleWindow);
					} else {
						// The nested tests fall through to gRunStyleCop = true when any of /l,
						// /runStyleCop, -l or -runStyleCop matches; any other argument reaches
						// continue.
						if (string.Compare(key, "/l", true, CultureInfo.InvariantCulture) != 0) {
							if (string.Compare(key, "/runStyleCop", true, CultureInfo.InvariantCulture) != 0) {
								if (string.Compare(key, "-l", true, CultureInfo.InvariantCulture) != 0) {
									if (string.Compare(key, "-runStyleCop", true, CultureInfo.InvariantCulture) != 0) {
										continue;
									}
								}
							}
						}
						gRunStyleCop = true;
					}
				}
				Assembly asm = Assembly.GetAssembly(typeof(CommandLineProgram));
				AssemblyProductAttribute[] products = ((AssemblyProductAttribute[])asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false));
				// ToString(3) keeps major.minor.build, for example 4.2.1 for assembly version
				// 4.2.1.7.
				string appVersion = asm.GetName().Version.ToString(3);
				AssemblyCopyrightAttribute[] copyrights = ((AssemblyCopyrightAttribute[])asm.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false));
				Print("{0} v{1}", new object[] { products[0].Product, appVersion });
				Print(copyrights[0].Copyright + Environment.NewLine);
				Print("Target framework: " + Environment.Version.ToString());
				Print(string.Empty);
				// Each switch has a long name, a one-letter alias and a help description; the
				// order of the array below is the order of the help listing.
				CommandSwitch solutionSw = new CommandSwitch("solution", "s", "solution file to load (*.sln file)");
				CommandSwitch projectSw = new CommandSwitch("project", "p", "project file to load (*.csproj or *.vbproj file)");
				CommandSwitch reportOutSw = new CommandSwitch("out", "o", "xml report output file");
				CommandSwitch helpSw = new CommandSwitch("help", "?", "this help message");
				CommandSwitch profileNameSw = new CommandSwitch("profile", "f", "profile name");
				CommandSwitch quietModeSw = new CommandSwitch("quiet", "q", "silent mode");
				CommandSwitch reportOutXslSw = new CommandSwitch("outXsl", "x", "xml report output XSL file");
				CommandSwitch reportOutCrDataFileSw = new CommandSwitch("crData", "r", "CodeIt.Right data file");
				CommandSwitch severitySw = new CommandSwitch("severityThreshold", "t", "Severity threshold");
				CommandSwitch metricsSw = new CommandSwitch("metrics", "m", "Metrics (Member, Type, Code)");
				CommandSwitch sendToSw = new CommandSwitch("sendto", "n", "SendTo");
				CommandSwitch mailSubjectSw = new CommandSwitch("mailSubject", "b", "EMail Subject");
				CommandSwitch ruleUpdateSw = new CommandSwitch("ruleupdate", "u", "Force Rule Update");
				CommandSwitch configurationSw = new CommandSwitch("projectConfiguration", "c", "Project configuration");
				CommandSwitch outHtmlSw = new CommandSwitch("outHtml", "h", "html report output file");
				CommandSwitch propertyFilePathSw = new CommandSwitch("propertyFilePath", "i", "property file path");
				CommandSwitch runStyleCopSw = new CommandSwitch("runStyleCop", "l", "run StyleCop");
				CommandSwitch useAnalyzeListSw = new CommandSwitch("useAnalyzeList", "a", "analyze only files provided in <AnalyzeList /> in .CRDATA file");
				CommandSwitch dateAfterSw = new CommandSwitch("dateAfter", "d", "analyze files modified after (yyyy-MM-dd)");
				CommandSwitch[] switches = new CommandSwitch[
					19] { solutionSw, projectSw, reportOutSw, helpSw, profileNameSw, quietModeSw, reportOutXslSw, reportOutCrDataFileSw, severitySw, metricsSw, sendToSw, mailSubjectSw, ruleUpdateSw, configurationSw, outHtmlSw, propertyFilePathSw, runStyleCopSw, useAnalyzeListSw, dateAfterSw };
				// There is one validation rule per switch. Only the metrics rule carries a
				// pattern, which limits its value to Member, Type or Code.
				SwitchValidationRule[] schema = new SwitchValidationRule[
					19] { new SwitchValidationRule(solutionSw, string.Empty, false, true), new SwitchValidationRule(projectSw, string.Empty, false, true), new SwitchValidationRule(reportOutSw, string.Empty, true, true), new SwitchValidationRule(helpSw, string.Empty, false, false), new SwitchValidationRule(profileNameSw, string.Empty, false, false), new SwitchValidationRule(quietModeSw, string.Empty, false, false), new SwitchValidationRule(reportOutXslSw, string.Empty, false, false), new SwitchValidationRule(reportOutCrDataFileSw, string.Empty, false, false), new SwitchValidationRule(severitySw, string.Empty, false, false), new SwitchValidationRule(metricsSw, "^(?:Member|Type|Code)$", false, false), new SwitchValidationRule(sendToSw, string.Empty, false, false), new SwitchValidationRule(mailSubjectSw, string.Empty, false, false), new SwitchValidationRule(ruleUpdateSw, string.Empty, false, false), new SwitchValidationRule(configurationSw, string.Empty, false, false), new SwitchValidationRule(outHtmlSw, string.Empty, false, false), new SwitchValidationRule(propertyFilePathSw, string.Empty, false, false), new SwitchValidationRule(runStyleCopSw, string.Empty, false, false), new SwitchValidationRule(useAnalyzeListSw, string.Empty, false, false), new SwitchValidationRule(dateAfterSw, string.Empty, false, false) };
				// With no arguments the quiet pre-scan cannot have matched, so the help text is
				// always printed here and the exit code is Success.
				if (length == 0) {
					string gdata = GetHelpString(schema, switches, !gIsConsole);
					gReturnCode = (int)ExitCode.Success;
					return;
				}
				// Every argument must start with '-', '/' or '@', so switch values must be
				// attached with ':' or '='. For example, '/o report.xml' fails on 'report.xml'
				// with UsageError. This also keeps empty arguments away from ParseSwitches, which
				// reads arg[0].
				for (int i = 0; i < length; i++) {
					string arg = args[i];
					if ((arg.StartsWith("-", StringComparison.Ordinal) == false) && (arg.StartsWith("/", StringComparison.Ordinal) == false) && (arg.StartsWith("@", StringComparison.Ordinal) == false)) {
						Print("Argument specified without a corresponding switch : '{0}'", new object[] { arg });
						Print(Environment.NewLine + string.Format("Type {0} /? for help on command-line arguments.", Path.GetFileName(Assembly.GetAssembly(typeof(CommandLineProgram)).Location)));
						gReturnCode = (int)ExitCode.UsageError;
						return;
					}
				}
				try {
					// Keys come from ParseSwitch. help takes precedence over every other switch
					// and skips validation.
					MultiValueHashtable sc = ParseSwitches(args, switches);
					if (sc.ContainsKey("help")) {
						string gdata = GetHelpString(schema, switches, true);
						gReturnCode = (int)ExitCode.Success;
						return;
					}
					bool ignoreValidation = false;
					// A lone ruleupdate switch bypasses the schema. '/u' alone therefore runs the
					// update without a solution or output file, skips the analysis block and
					// reaches Done with exit code 0.
					if (sc.Count == 1) {
						if (sc.ContainsKey("ruleupdate")) {
							ignoreValidation = true;
						}
					}
					if (ignoreValidation == false) {
						int siLength = schema.Length;
						for (int siIndex = 0; siIndex < siLength; siIndex++) {
							SwitchValidationRule ss = schema[siIndex];
							ss.Validate(sc);
						}
					}
					string solutionFilePath = null;
					string outputXmlFile = null;
					string outputHtmlFile = null;
					string projectFile = null;
					string outputXslFile = null;
					string CrDataFile = null;
					string profileName = null;
					int severity = 0;
					string metricsfile = null;
					string sendTo = null;
					string mailSubject = null;
					bool doRuleUpdate = false;
					string configuration = null;
					string propertyFilePath = null;
					bool synchronize = false;
					DateTime? firstModified = null;
					if (RegistryAccess.CheckForFooValue() != 3415) return;
					// Only the first value stored for a switch is used. Case labels are lowercase
					// switch names; keys with no label, such as quiet, help and runstylecop, are
					// passed over because they were handled earlier.
					foreach (string key in sc.Keys) {
						StringCollection switchOptions = sc.GetValues(key);
						switch (key) {
							case "outhtml":
								outputHtmlFile = switchOptions[0];
								continue;
							case "out":
								outputXmlFile = switchOptions[0];
								continue;
							case "outxsl":
								outputXslFile = switchOptions[0];
								continue;
							case "project":
								// Input files are made absolute against the current directory only
								// when they exist; output paths are resolved later through the
								// placeholder overload instead.
								projectFile = GetFullPath(switchOptions[0]);
								continue;
							case "solution":
								solutionFilePath = GetFullPath(switchOptions[0]);
								continue;
							case "crdata":
								CrDataFile = GetFullPath(switchOptions[0]);
								continue;
							case "profile":
								profileName = switchOptions[0];
								continue;
							case "severitythreshold":
								string value = switchOptions[0];
								try {
									// Enum.Parse without the ignore-case flag matches member names
									// by exact case and also accepts a numeric string such as '2'.
									// Any other value ends the run with InvalidArgument.
									severity = (int)Enum.Parse(typeof(SeverityLevel), value);
									continue;
								} catch (Exception exc) {
									Print("* " + exc.Message);
									Print(exc.StackTrace);
									gReturnCode = (int)ExitCode.InvalidArgument;
									return;
								}
							case "metrics":
								metricsfile = switchOptions[0];
								continue;
							case "sendto":
								sendTo = switchOptions[0];
								continue;
							case "mailsubject":
								mailSubject = switchOptions[0];
								continue;
							case "ruleupdate":
								// The presence of the switch is enough; any value attached to it
								// is ignored.
								doRuleUpdate = true;
								continue;
							case "projectconfiguration":
								configuration = switchOptions[0];
								continue;
							case "useanalyzelist":
								synchronize = true;
								continue;
							case "dateafter":
								string dateString = switchOptions[0];
								// Only the exact yyyy-MM-dd form is accepted; anything else leaves
								// firstModified null and prints no message.
								if (DateTime.TryParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out argumentDate )) {
									firstModified = new DateTime? (argumentDate);
									if ((firstModified.HasValue != false)) {
										Print("Analyze files modified after: " + firstModified.Value.ToShortDateString());
										Print(string.Empty);
									}
								}
								continue;
							case "propertyfilepath":
								propertyFilePath = GetFullPath(switchOptions[0]);
								continue;
						}
					}

					// A project given without a solution is loaded as the solution and projectFile
					// is cleared, so '/p:App.csproj' alone treats App.csproj as the whole target.
					// When both are given, projectFile is passed to the analysis run.
					if (projectFile != null && solutionFilePath == null) {
						solutionFilePath = projectFile;
						projectFile = null;
					}
					#region Initial Registration
					// The silent rule update runs only when IsAdmin returns false; a failure is
					// logged and printed but does not stop the run.
					if (doRuleUpdate) {
						if (!TalreLio.Core.Constants.Property.IsAdmin()) {
							try {
								AnalyzeFromCommandLineCommand cmd = new AnalyzeFromCommandLineCommand();
								cmd.RunSilentUpdate(gIsConsole);
								Print(Environment.NewLine);
							} catch (Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler(ex);
								Print("* " + ex.Message);
								Print(ex.StackTrace);
							}
						}
					}
					#endregion Initial Registration
					VsPackage addInManager = new VsPackage();
					// With no project name, only {Date} and {Time} can be expanded here, using the
					// file-safe formats.
					solutionFilePath = GetFullPath(null, solutionFilePath, true);
					projectFile = GetFullPath(null, projectFile, true);
					// Analysis or metrics need both an output file and an existing solution path.
					// Otherwise the run ends with NoSolution, unless this was a rule update.
					if (outputXmlFile != null && solutionFilePath != null && File.Exists(solutionFilePath)) {
						UnhandledExceptionManager.IsConsoleApp = true;
						UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd Start...");
						RulesCollection excludedViolations = null;
						RulesCollection excludedRules = null;
						FileCollection excludedFiles = null;
						ProjectCollection excludedProjects = null;
						string[] includedFiles = null;
						try {
							// Profile and configuration are expanded with the culture's readable
							// date and time formats. They may also use {SolutionName} or
							// {ProjectName}, where {ProjectName} is the solution file's base name.
							profileName = GetFullPath(solutionFilePath, profileName, false);
							configuration = GetFullPath(solutionFilePath, configuration, false);
							// Runs before the service lookups below, which read the current
							// profile and the open solution.
							addInManager.Initialize(solutionFilePath, profileName, configuration, propertyFilePath);
							IProfileService profileService1 = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
							if (profileService1 != null && profileService1.CurrentProfile != null) {
								Print("Profile: " + profileService1.CurrentProfile.Name);
								Print(string.Empty);
							} else {
								Print("Profile: NULL");
								Print(string.Empty);
							}
							ISolution solution = null;
							IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							if (projectService != null) {
								solution = projectService.CurrentOpenSolution;
							}
							// If there is no open solution after initialization, the run ends with
							// NoSolution.
							if (solution == null) {
								gReturnCode = (int)ExitCode.NoSolution;
								return;
							}
							IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
							propertyService.ReloadService();
							UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd initialize solution/project: \"" + solutionFilePath + "\"");
						} catch (Exception ex) {
							UnhandledExceptionManager.LogExceptionHandler(ex);
							Print("* " + ex.Message);
							Print(ex.StackTrace);
							gReturnCode = (int)ExitCode.NoSolution;
							return;
						}
						// A failure while logging the version is only logged and does not end the
						// run.
						try {
							UnhandledExceptionManager.LogHandler("Running cmd v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + " EE for VS " + TalreLio.Core.Constants.Version);
						} catch (Exception ex) {
							UnhandledExceptionManager.LogExceptionHandler(ex);
						}
						try {
							// A data file that was not given or is missing from disk is skipped
							// without a message, and no exclusions are loaded.
							CrDataFile = GetFullPath(solutionFilePath, CrDataFile, true);
							if (CrDataFile != null && File.Exists(CrDataFile)) {
								UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd loading data from: \"" + CrDataFile + "\"");
								LoadExcludes(addInManager, CrDataFile, ref excludedViolations, ref excludedRules, ref excludedFiles, ref excludedProjects, ref includedFiles);
								// Included files from the data file apply only with
								// useAnalyzeList; otherwise they are dropped and null is passed to
								// the analysis.
								if (synchronize == false) includedFiles = null;
								else {
									if (includedFiles != null) {
										UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd loaded includes: \"" + string.Join(",", includedFiles) + "\"");
										Print("Included files: \"" + string.Join(",", includedFiles) + "\"");
										Print(Environment.NewLine);
									}
								}
								// These loops only write each exclusion to the log; the
								// collections themselves go unchanged to the analysis and the
								// report.
								if (excludedViolations != null) {
									int gIndex = 0;
									while (gIndex < excludedViolations.Count) {
										IRule rule = excludedViolations[gIndex];
										if (rule.Element == null) {
											string filename = rule.GetFullFileName();
											UnhandledExceptionManager.LogHandler("Excluded violation: \"" + rule.Title + "\" Element is NULL.");
										} else {
											string filename = rule.GetFullFileName();
											UnhandledExceptionManager.LogHandler("Excluded violation: \"" + rule.Title + "\" in file: \"" + filename + "\"");
										}
										gIndex++;
									}
								}
								if (excludedRules != null) {
									int gIndex = 0;
									while (gIndex < excludedRules.Count) {
										IRule rule = excludedRules[gIndex];
										string filename = rule.GetFullFileName();
										UnhandledExceptionManager.LogHandler("Excluded rule: \"" + rule.Name + "\"");
										gIndex++;
									}
								}
								if (excludedFiles != null) {
									int gIndex = 0;
									while (gIndex < excludedFiles.Count) {
										FileCollection.FileItem file = excludedFiles[gIndex];
										UnhandledExceptionManager.LogHandler("Excluded file: \"" + file.FileName + "\"");
										gIndex++;
									}
								}
								if (excludedProjects != null) {
									int gIndex = 0;
									while (gIndex < excludedProjects.Count) {
										ProjectCollection.ProjectItem project = excludedProjects[gIndex];
										UnhandledExceptionManager.LogHandler("Excluded project: \"" + project.Project + "\"");
										gIndex++;
									}
								}
							}
						} catch (Exception ex) {
							UnhandledExceptionManager.LogExceptionHandler(ex);
							Print("* " + ex.Message);
							Print(ex.StackTrace);
							gReturnCode = (int)ExitCode.NoSolution;
							return;
						}
						// Output paths get file-safe placeholders. For example,
						// '{ProjectName}_{Date}.xml' next to Shop.sln becomes Shop_ followed by
						// the date as year_month_day and then '.xml'.
						outputHtmlFile = GetFullPath(solutionFilePath, outputHtmlFile, true);
						outputXmlFile = GetFullPath(solutionFilePath, outputXmlFile, true);
						outputXslFile = GetFullPath(solutionFilePath, outputXslFile, true);
						// A metrics run replaces the violation analysis, and returnValue stays 0.
						// metricsfile holds the report kind, compared in lowercase, so '/m:TYPE'
						// picks the type export.
						if (metricsfile != null) {
							try {
								MetricsFromCommandLineCommand command = new MetricsFromCommandLineCommand();
								object collection = command.Run(metricsfile, excludedFiles, excludedProjects);
								string key = metricsfile.ToLower(CultureInfo.InvariantCulture);
								if (key.Equals("member")) {
									MemberMetricsCollection memberColl = collection as MemberMetricsCollection;
									// If the command returns a collection of another type, the
									// cast yields null and nothing is exported.
									if (memberColl != null) {
										memberColl.ExportToXml(outputXmlFile, outputXslFile);
									}
								} else if (key.Equals("type")) {
									TypeMetricsCollection typeColl = collection as TypeMetricsCollection;
									if (typeColl != null) {
										typeColl.ExportToXml(outputXmlFile, outputXslFile);
									}
								} else if (key.Equals("code")) {
									CodeMetricsCollection codeColl = collection as CodeMetricsCollection;
									if (codeColl != null) {
										codeColl.ExportToXml(outputXmlFile, outputXslFile);
									}
								} else {
									// An unknown kind ends the run with MetricsFailed through the
									// catch below.
									throw new Exception("Metric report is invalid. Only \"Member\", \"Type\", \"Code\" reports are supported.");
								}
								// A mail failure here also ends the run with MetricsFailed, after
								// the XML file has been written.
								SendMessage(outputXmlFile, sendTo, mailSubject, solutionFilePath);
							} catch (Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler(ex);
								Print("* " + ex.Message);
								Print(ex.StackTrace);
								gReturnCode = (int)ExitCode.MetricsFailed;
								return;
							}
						} else {
							// The stored RunStyleCopPlugin value is read, overwritten with
							// gRunStyleCop for this run, and restored in the finally block below
							// whatever the analysis outcome.
							PropertyService runStyleCopService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
							bool runSourceCop = runStyleCopService.GetProperty("RunStyleCopPlugin", false);
							runStyleCopService.SetProperty("RunStyleCopPlugin", CommandLineProgram.gRunStyleCop.ToString());
							RulesCollection result = null;
							try {
								AnalyzeFromCommandLineCommand cmd = new AnalyzeFromCommandLineCommand();
								result = cmd.Run(projectFile, excludedViolations, excludedRules, excludedFiles, excludedProjects, includedFiles, severity, firstModified, null);
							} catch (System.ComponentModel.LicenseException) {
								Print("* Evaluation period has expired.");
								gReturnCode = (int)ExitCode.LicenseExpired;
								return;
							} catch (Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler(ex);
								Print("* " + ex.Message);
								Print(ex.StackTrace);
								gReturnCode = (int)ExitCode.AnalysisFailed;
								return;
							} finally {
								runStyleCopService.SetProperty("RunStyleCopPlugin", runSourceCop.ToString());
							}
							// A null result produces no XML report and no mail, and the exit code
							// stays 0.
							if (result != null) {
								try {
									UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd analyze solution/project: \"" + solutionFilePath + "\"");
									string profileDesc = string.Empty;
									IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
									if (profileService != null && profileService.CurrentProfile != null) {
										profileDesc = profileService.CurrentProfile.Name;
									}
									string severityThreshold = Enum.GetName(typeof(SeverityLevel), severity);
									string cmdVersion = asm.GetName().Version.ToString(3);
									string analysisDuration = "";
									IAnalyzeService analyzeService = (IAnalyzeService)ServiceManager.Services.GetService(typeof(IAnalyzeService));
									// Only the hour component is shown. A run of 90061 seconds
									// (one day, one hour, one minute and one second) therefore
									// prints as 01h:01m:01s.
									if (analyzeService != null && analyzeService.LastAnalysisDuration > 0) {
										TimeSpan span = TimeSpan.FromSeconds(analyzeService.LastAnalysisDuration);
										analysisDuration = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", span.Hours, span.Minutes, span.Seconds);
									}
									// The four exclusion collections are passed in one object
									// array, in the order violations, rules, files, projects.
									result.ExportToXml(outputXmlFile, outputXslFile, profileDesc, severityThreshold, cmdVersion, analysisDuration, new object[] { excludedViolations, excludedRules, excludedFiles, excludedProjects }, firstModified);
									SendMessage(outputXmlFile, sendTo, mailSubject, solutionFilePath);
									returnValue = result.Count;
									// Counts above 30000 are capped, so a run with 45000
									// violations exits with 30000.
									if (returnValue > 30000) {
										returnValue = 30000;
									}
								} catch (Exception ex) {
									UnhandledExceptionManager.LogExceptionHandler(ex);
									Print("* " + ex.Message);
									Print(ex.StackTrace);
									gReturnCode = (int)ExitCode.ReportFailed;
									return;
								}
							}
						}
						// HTML is produced from the XML file just written. Without /x, the
						// installed Xsl\ViolationsReport.xsl is used, and one stylesheet setting
						// serves both the XML and the HTML step.
						if (outputXmlFile != null && outputHtmlFile != null) {
							try {
								XmlUrlResolver xmlUrlResolver = new XmlUrlResolver();
								// The resolver sends the process's default credentials when the
								// stylesheet, its includes or the input are fetched from a network
								// location.
								xmlUrlResolver.Credentials = CredentialCache.DefaultCredentials;
								XslTransform trans = new XslTransform();
								if (outputXslFile == null) {
									outputXslFile = Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "ViolationsReport.xsl");
								}
								trans.Load(outputXslFile, xmlUrlResolver);
								trans.Transform(outputXmlFile, outputHtmlFile, xmlUrlResolver);
							} catch (Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler(ex);
								Print("* " + ex.Message);
								Print(ex.StackTrace);
								gReturnCode = (int)ExitCode.ReportFailed;
								return;
							}
						}
						// Unloading the property service is the last step; a failure there still
						// reports ReportFailed even though the reports already exist.
						try {
							PropertyService propertyService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
							if (propertyService != null) {
								propertyService.UnloadService();
							}
						} catch (Exception ex) {
							UnhandledExceptionManager.LogExceptionHandler(ex);
							Print("* " + ex.Message);
							Print(ex.StackTrace);
							gReturnCode = (int)ExitCode.ReportFailed;
							return;
						}
						UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd Finish");
					} else if (doRuleUpdate == false) {
						gReturnCode = (int)ExitCode.NoSolution;
						return;
					}
					Print("  Done.");
				} catch (TalreLio.CodeItRight.Cmd.CommandLineException ex) {
					UnhandledExceptionManager.LogExceptionHandler(ex);
					Print(ex.Message);
					string sOutput = GetHelpString(schema, switches, true);
					gReturnCode = (int)ExitCode.UsageError;
					return;
				} catch (TalreLio.CodeItRight.Cmd.CommandLineArgumentException ex) {
					UnhandledExceptionManager.LogExceptionHandler(ex);
					Print(ex.Message);
					string sOutput = GetHelpString(schema, switches, true);
					gReturnCode = (int)ExitCode.InvalidArgument;
					return;
				} catch (Exception ex) {
					UnhandledExceptionManager.LogExceptionHandler(ex);
					Print("* " + ex.Message);
					Print(ex.StackTrace);
					gReturnCode = (int)ExitCode.UnexpectedError;
					return;
				}
			} catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(ex);
				Print("* " + ex.Message);
				Print(ex.StackTrace);
				gReturnCode = (int)ExitCode.UnexpectedError;
				return;
			}
			// Reached only when no branch returned early.
			gReturnCode = returnValue;
		}

		/// <summary>
		/// Both overloads write only when quiet mode is off; Main's final catch and GetHelpString
		/// write to the console directly.
		/// </summary>
		private static void Print(string s) {
			if (gIsConsole == false) {
				Console.WriteLine(s);
			}
		}

		private static void Print(string format, params object[] args) {
			if (gIsConsole == false) {
				Console.WriteLine(format, args);
			}
		}

		#region Get Help String

		/// <summary>
		/// Creates a help string to show parameters.
		/// </summary>
		/// <param name="schema">validation rules of the switches</param>
		/// <param name="switches">Switches</param>
		/// <param name="print">whether the help is written to the console</param>
		/// <returns>the help text</returns>
		private static string GetHelpString(SwitchValidationRule[] schema, CommandSwitch[] switches, bool print) {

			StringBuilder sb = new StringBuilder();
			sb.Append(Environment.NewLine + "More help on command-line options:");
			sb.Append(Environment.NewLine);

			Hashtable optionIndex = new Hashtable();
			for (int schemaIndex = schema.Length, index = 0; index < schemaIndex; index++) {
				SwitchValidationRule opt = schema[index];
				if (optionIndex.ContainsKey(opt.Switch()) == false) {
					IList switchList = new ArrayList();
					int col = switchList.Add(opt);
					optionIndex.Add(opt.Switch(), switchList);
				} else {
					int col = ((IList)optionIndex[opt.Switch()]).Add(opt);
				}
			}

			// Each entry is a newline, then '/name', then the alias on the same line if it fits
			// within 80 columns, then the wrapped description on its own line. For solution,
			// '\n/solution' is 10 characters and ' [/s]' is 5, so 16 ≤ 80 and a space separates
			// them, giving '/solution  [/s]'.
			for (int switchesIndex = switches.Length, index = 0; index < switchesIndex; index++) {
				CommandSwitch sw = switches[index];
				StringBuilder switchBuilder = new StringBuilder("\n/" + sw.Name());
				string switchAlias = string.Empty;
				StringBuilder aliasStringBuilder = new StringBuilder();
				// The alias part is added only when the short name differs from the long name.
				if (sw.Name() != sw.ShortName()) {
					StringBuilder sbAlias1 = aliasStringBuilder.Append(" [/");
					StringBuilder sbAlias2 = aliasStringBuilder.Append(sw.ShortName());
					StringBuilder sbAlias3 = aliasStringBuilder.Append(switchAlias);
					StringBuilder sbAlias4 = aliasStringBuilder.Append(']');
				}
				string switchFixed = FixHelp(sw.Description(), 80);
				char space_cr = switchBuilder.Length + aliasStringBuilder.Length + 1 <= 80 ? ' ' : '\n';

				StringBuilder sb4 = switchBuilder.Append(space_cr);
				StringBuilder sb5 = switchBuilder.Append(aliasStringBuilder.ToString());
				StringBuilder sb6 = switchBuilder.Append('\n');
				StringBuilder sb7 = switchBuilder.Append(switchFixed);
				StringBuilder sb8 = switchBuilder.Append('\n');
				StringBuilder sb9 = sb.Append(switchBuilder.ToString());
			}

			if (print) {
				Console.WriteLine(sb.ToString());
			}

			return sb.ToString();
		}
		#endregion Get Help String

		/// <summary>
		/// Wraps words greedily: a word starts a new line when the running count plus the word plus
		/// one reaches length. With length 80 and a count of 75, a 4-letter word gives 75+4+1 = 80,
		/// so it moves to a new line and the count restarts at 5. Every piece is followed by a
		/// space, including empty pieces from repeated whitespace.
		/// </summary>
		private static string FixHelp(string s, int length) {
			// Split(null) splits on any whitespace character.
			string[] parts = s.Split(null);
			StringBuilder line = new StringBuilder();
			int charCount = 0;

			for (int i = 0; i < parts.Length; i++) {
				string part = parts[i];
				int partLength = part.Length;
				if (charCount + partLength + 1 >= length) {
					charCount = partLength + 1;
					StringBuilder sb = line.Append("\n" + part);
				} else {
					charCount += partLength + 1;
					StringBuilder sb = line.Append(part);
				}
				StringBuilder sb2 = line.Append(' ');
			}

			return line.ToString();
		}

		/// <summary>
		/// An argument beginning with '@' names a response file, opened relative to the current
		/// directory. Each of its lines is split on single spaces only, so paths containing spaces
		/// are broken apart and tabs do not separate. Switches in the file never reach the quiet
		/// and gRunStyleCop pre-scan, which sees only direct arguments.
		/// </summary>
		static MultiValueHashtable ParseSwitches(string[] args, CommandSwitch[] switches) {
			int length = args.Length;
			MultiValueHashtable sc = new MultiValueHashtable(length);
			for (int index = 0; index < length; index++) {
				string arg = args[index];
				char ch = arg[0];
				// A nested '@' inside a response file is not expanded; ParseSwitch stores such a
				// piece under the empty key.
				if (ch == '@') {
					using (TextReader sr = File.OpenText(arg.Substring(1))) {
						string line;
						while ((line = sr.ReadLine()) != null) {
							string[] args2 = line.Split(' ');
							int length2 = args2.Length;
							for (int index2 = 0; index2 < length2; index2++) {
								string elem = args2[index2];
								if (elem != null) {
									if (elem.Length > 0) {
										ParseSwitch(elem, switches, sc);
									}
								}
							}
						}
					}
				} else {
					ParseSwitch(arg, switches, sc);
				}
			}
			return sc;
		}

		/// <summary>
		/// Text without a leading '/' or '-' is kept under the empty key, which no case in
		/// RunCommandLine reads.
		/// </summary>
		static void ParseSwitch(string s, CommandSwitch[] schema, MultiValueHashtable ht) {
			if ((s[0] != '/') && (s[0] != '-')) {
				ht.AddValue(string.Empty, s);
				return;
			}
			if (s.Length == 1) {
				throw new TalreLio.CodeItRight.Cmd.CommandLineArgumentException("Invalid argument: switch missing.");
			}

			s = s.Substring(1);

			string optionArgument;
			// The value starts after the first ':' or '='. '/o:C:\r.xml' gives switch 'o' and
			// value 'C:\r.xml', and '-t=Warning' gives 't' and 'Warning'. A switch with no
			// delimiter stores an empty value.
			int switchEnd = s.IndexOfAny(new char[] { ':', '=' });
			switch (switchEnd) {
				case 0:
					throw new TalreLio.CodeItRight.Cmd.CommandLineArgumentException("Invalid argument: delimiter (':' or '=') may not start switch.");
				case -1:
					optionArgument = string.Empty;
					break;
				default:
					optionArgument = s.Substring(switchEnd + 1);
					s = s.Substring(0, switchEnd);
					break;
			}

			// Lookup uses the lowercased name, and the value is stored under the switch's long
			// name, so an alias and its full name share one entry.
			CommandSwitch sw = CommandSwitch.FindMatching(s.ToLower(CultureInfo.InvariantCulture), schema);
			if (sw == null) {
				throw new TalreLio.CodeItRight.Cmd.CommandLineArgumentException(string.Format("Switch '/{0}' is an unknown switch.", s.ToLower(CultureInfo.InvariantCulture)));
			}
			ht.AddValue(sw.Name(), optionArgument);
		}
		#region LoadExcludesFromFile

		private static void LoadExcludes(VsPackage addInManager, string filename, ref RulesCollection excludedViolations, ref RulesCollection excludedRules, ref FileCollection excludedFiles, ref ProjectCollection excludedProjects, ref string[] includedFiles) {
			// Forwards to VsPackage, passing the five ref parameters through so the caller's
			// locals receive what it loads, together with whether quiet mode is on.
			addInManager.LoadExcludes(filename, ref excludedViolations, ref excludedRules, ref excludedFiles, ref excludedProjects, ref includedFiles, gIsConsole);
		}
		#endregion LoadExcludesFromFile

		/// <summary>
		/// Only a path naming an existing file is considered. A relative one is rebuilt against the
		/// current directory and returned only if the result exists. Null, empty and missing paths
		/// are logged and returned unchanged.
		/// </summary>
		private static string GetFullPath(string path) {
			UnhandledExceptionManager.LogHandler("GetFullPath->fixing path: \"" + path + "\"");
			if (path != null && path.Length > 0 && File.Exists(path)) {
				if (FileUtilityService.IsAbsolutePath(path) == false) {
					UnhandledExceptionManager.LogHandler("GetFullPath->fixing relative path: \"" + path + "\"");
					string absolutePath = FileUtilityService.RelativeToAbsolutePath(Environment.CurrentDirectory, path);
					if (File.Exists(absolutePath)) {
						UnhandledExceptionManager.LogHandler("GetFullPath->Solved absolute path: \"" + absolutePath + "\" for \"" + path + "\"");
						return absolutePath;
					}
				}
			} else {
				UnhandledExceptionManager.LogHandler("GetFullPath->unknown parameter: \"" + path + "\"");
			}
			return path;
		}
		#region Sent mail notification

		/// <summary>
		///  Message about the analysis report
		/// </summary>
		private static void SendMessage(string outputXmlFile, string sendTo, string mailSubject, string projectFile) {
			if (sendTo != null) {
				string[] items = sendTo.Split(',', ';');
				if (items != null) {
					int itemCount = items.Length;
					if (itemCount > 0) {
						OutputViewService outVs = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
						if (outVs != null) {
							outVs.AddRow("  Sending email...\n");
						}

						IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

						MailMessage msg = new MailMessage();
						msg.From = new MailAddress(propService.GetProperty("MailFrom", "user@server.example"));

						{
							string subjectPrefix = propService.GetProperty("MailSubjectPrefix", string.Empty);

							// The subject is the prefix plus the mail subject switch, or the
							// prefix alone. It is expanded with the readable date and time
							// formats, and {ProjectName} becomes the solution path's base name.
							msg.Subject = GetFullPath(projectFile, (mailSubject != null) ? subjectPrefix + mailSubject : propService.GetProperty("MailSubjectPrefix", string.Empty), false);
						}

						msg.Body = "";

						// The XML report file is attached, so it must exist when this runs.
						msg.Attachments.Add(new System.Net.Mail.Attachment(outputXmlFile));

						for (int j = 0; j < itemCount; j++) {
							string addressTo = items[j].Trim();
							if (addressTo != null && addressTo.Length > 0) {
								msg.To.Add(new MailAddress(addressTo));
							}
						}

						{
							SmtpClient client = new SmtpClient();

							string userName = propService.GetProperty("SmtpUserName", string.Empty);
							string password = propService.GetProperty("SmtpPassword", string.Empty);

							if (userName != null && userName.Length > 0 && password != null) {
								client.Credentials = new System.Net.NetworkCredential(userName, password);
							}

							client.EnableSsl = propService.GetProperty("SmtpEnableSsl", false);

							client.Host = propService.GetProperty("SmtpServer", "mail.server.example");
							client.Port = propService.GetProperty("SmtpPort", 25);
							client.Send(msg);
						}
					}
				}
			}
		}
		#endregion Sent mail notification

		#region Parameter Fix

		/// <summary>
		/// Apply wildcards if possible
		/// </summary>
		/// <param name="projectFileName"></param>
		/// <param name="path"></param>
		/// <param name="useWildcards"></param>
		/// <returns></returns>
		private static string GetFullPath(string projectFileName, string path, bool useWildcards) {
			if (path != null) {
				if (projectFileName != null) {
					// A token is replaced only when path is longer than the token, so a value of
					// exactly '{Date}' stays literal while 'r{Date}' is expanded.
					if (path.Length > "{SolutionName}".Length && path.IndexOf("{SolutionName}") >= 0) {
						{
							IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							if (projectService != null) {
								if (projectService.CurrentOpenSolution != null) {
									path = path.Replace("{SolutionName}", projectService.CurrentOpenSolution.Name);
								}
							}
						}
					}

					if (path.Length > "{ProjectName}".Length && path.IndexOf("{ProjectName}") >= 0) {
						path = path.Replace("{ProjectName}", Path.GetFileNameWithoutExtension(projectFileName));
					}
				}

				if (path.Length > "{Date}".Length && path.IndexOf("{Date}") >= 0) {
					if (useWildcards == true) {
						path = path.Replace("{Date}", DateTime.Now.ToString("yyyy_MM_dd"));
					} else {
						path = path.Replace("{Date}", DateTime.Now.ToString("d"));
					}
				}

				if (path.Length > "{Time}".Length && path.IndexOf("{Time}") >= 0) {
					if (useWildcards == true) {
						path = path.Replace("{Time}", DateTime.Now.ToString("HH_mm_ss"));
					} else {
						path = path.Replace("{Time}", DateTime.Now.ToString("T"));
					}
				}
			}

			return path;
		}

		#endregion Parameter Fix

		#endregion

	}
}
