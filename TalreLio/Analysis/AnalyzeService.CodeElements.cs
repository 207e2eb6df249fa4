/*
 * Runs rule analysis on one project file's parsed code model, and on higher scopes such as the
 * environment, solution, project, namespace, comments, modules and classes. The main entry first
 * checks the skip conditions and fetches parse information. It then visits preprocessor regions,
 * plain comments, XML comments and the supplied elements, limiting each to the requested region
 * and the exclusion filters. Each Analyze method gets a rule input from its cache delegate, passes
 * it with its file, project and suppression lists to ResolveRules, and adds any violations it gets
 * back. The worker pool's stop flag is polled between steps, and a stopped review returns true
 * early.
 */
using System.Collections;
using System;
namespace Analysis {
#pragma warning disable 1591

	internal sealed partial class AnalyzeService:TalreLio.Core.Services.AbstractService, TalreLio.CodeObjectModel.Reflection.IAnalyzeService {
		/// <summary>
		/// Returns false only when MaxViolationsExceedException escapes; skips, early stops and
		/// logged exceptions all return true. d bounds what is analysed, i holds the region names
		/// given to FilterByName, h feeds the attribute exclusion checks, and j is passed unchanged
		/// to each analysis.
		/// </summary>
		private bool InternalAnalyzeProjectFileCodeElements(TalreLio.CodeObjectModel.Reflection.IProject a, TalreLio.CodeObjectModel.Reflection.IProjectFile c, TalreLio.CodeObjectModel.Reflection.IRegion d, object[] e, string[] h, string[] i, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] j, TalreLio.CodeObjectModel.Reflection.Languages k) {
			if(c == null) {
				return true;
			}
			LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFileCodeElements -> Analyzing project file: ", c.FullName));
			// A file that the violation grid already holds is skipped; if the grid service is not
			// registered, this check is passed over.
			var l = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if(l != null) {
				if(l.ContainsFile(c)) return true;
			}
			if(ExclusionFilter.IsDesignerFile(c)) {
				return true;
			}
			try {
				// Lines are counted before the stop check, so a file stopped here still adds to
				// totalLines.
				totalLines += c.Lines;
				if(InstantReviewWorkersPool.Instance.IsStopped) return true;
				TalreLio.CodeObjectModel.Reflection.IParseInformation m = null;
				// When there is no parse information, element analysis is skipped and nothing is
				// logged, but the StyleCop check below still runs.
				m = parserService.GetParseInformation(c, k);
				if(m != null) {
					LogUnhandledException("AnalyzeService -> InternalAnalyzeProjectFileCodeElements -> Has parse info...");
					var n = m.CompilationUnit;
					if(n != null) {
						bool o = false;
						TalreLio.CodeObjectModel.Reflection.PPRegionCollection p = null;
						TalreLio.CodeObjectModel.Reflection.PPRegionCollection q = n.PPRegions;
						if(q != null) {
							// p is q filtered by the names in i, and it serves as the exclusion
							// list for comments and elements as well; it stays null when the unit
							// has no regions.
							p = q.FilterByName(i);
							int r = q.Count;
							LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFileCodeElements -> Analyze code regions: ", r.ToString()));
							for(int t = 0; t < r; t++) {
								var u = q[t];
								if(ExclusionFilter.IsInExcludedRegion(u, c.FullName, p)) continue;
								if(u.NameRegion != null) {
									// A region whose NameRegion lies outside d is skipped; a
									// region with no NameRegion is always analysed.
									if(!u.NameRegion.IsInsideRegion(d)) continue;
								}
								AnalyzePPRegion(u, c, j);
								if(InstantReviewWorkersPool.Instance.IsStopped) return true;
							}
						}
						TalreLio.CodeObjectModel.Reflection.CommentCollection v = n.MiscComments;
						if(v != null) {
							// w records that a comment inside d has been seen, and the first later
							// comment that is not analysed ends the loop. Excluded comments take
							// the continue before that test, so they never end the scan.
							bool w = false;
							for(int x = v.Count, y = 0; y < x; y++) {
								var z = v[y];
								if(ExclusionFilter.IsInExcludedRegion(z, c.FullName, p)) continue;
								if(z.Region != null) {
									if(d.IsInsideRegion(z.Region)) {
										w = true;
										AnalyzeComment(z, y, c, j);
										// The stop flag is checked here only when
										// SuppressExceptionHandler is set; otherwise the loop
										// carries on.
										if(!SuppressExceptionHandler) continue;
										if(!InstantReviewWorkersPool.Instance.IsStopped) continue;
										return true;
									}
								}
								if(w) break;
							}
						}
						// XML comments are scanned with the same rule, stopping after the run
						// inside d, with aa as the flag.
						v = n.XmlComments;
						if(v != null) {
							bool aa = false;
							for(int ab = v.Count, ac = 0; ac < ab; ac++) {
								var ad = v[ac];
								if(ExclusionFilter.IsInExcludedRegion(ad, c.FullName, p)) continue;
								if(ad.Region != null) {
									if(d.IsInsideRegion(ad.Region)) {
										aa = true;
										AnalyzeXmlComment(ad, ac, c, j);
										if(!SuppressExceptionHandler) continue;
										if(!InstantReviewWorkersPool.Instance.IsStopped) continue;
										return true;
									}
								}
								if(aa) break;
							}
						}
						// ae maps each class seen to its SuppressMessage rules, so later members
						// can look up their Parent's rules. A Hashtable lookup of a missing key
						// returns null, so a member listed before its class gets null. The finally
						// clears it on every exit path.
						System.Collections.Hashtable ae = new Hashtable();
						if(SuppressExceptionHandler) {
							if(InstantReviewWorkersPool.Instance.IsStopped) return true;
						}
						try {
							if(e != null) {
								for(int af = e.Length, ag = 0; ag < af; ag++) {
									var ah = e[ag];
									if(ah != null) {
										// An element is tested both as a member and as a class,
										// and an excluded member skips the class test too through
										// continue.
										var ai = ah as TalreLio.CodeObjectModel.Reflection.IMember;
										if(ai != null) {
											if(ExclusionFilter.HasExcludedAttribute(ai, h)) continue;
											if(ExclusionFilter.IsInExcludedRegion(ai, c.FullName, p)) continue;
											TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] aj = (TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[])ae[ai.Parent];
											TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] ak = null;
											// Member-level suppressions come from the member's own
											// attributes, matched with the project's case
											// sensitivity; aj holds those of the enclosing class.
											if(((TalreLio.CodeObjectModel.Reflection.IDecoration)ai).Attributes != null) ak = ExclusionFilter.GetSuppressMessageRules(((TalreLio.CodeObjectModel.Reflection.IDecoration)ai).Attributes, a.CaseSensitive);
											// o is the web-service flag left by the last class
											// processed, so members that follow a web-service
											// class see true.
											AnalyzeMember(ai, c, j, aj, ak, o);
											if(InstantReviewWorkersPool.Instance.IsStopped) return true;
											AnalyzeAnonymousMethods(ai.AnonymousMethods, h, p, j, ak);
											AnalyzeParameters(ai, h, p, j, aj, ak);
											if(InstantReviewWorkersPool.Instance.IsStopped) return true;
											AnalyzeRoutine(ai, p, j, ak);
											if(InstantReviewWorkersPool.Instance.IsStopped) return true;
										}
										var al = ah as TalreLio.CodeObjectModel.Reflection.IClassBase;
										if(al != null) {
											TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] am = null;
											if(al.Attributes != null) {
												// Class suppressions are stored before the exclusion
												// checks, so members of an excluded class still
												// inherit them. If the class is already in ae, am
												// stays null for this call.
												if(!ae.ContainsKey(al)) {
													am = ExclusionFilter.GetSuppressMessageRules(al.Attributes, a.CaseSensitive);
													ae[al] = am;
												}
											}
											if(ExclusionFilter.HasExcludedAttribute(al, h)) continue;
											if(ExclusionFilter.IsInExcludedRegion(al, c.FullName, p)) continue;
											// o is passed by ref so that the class dispatch can
											// update the flag for the members that follow.
											AnalyzeClassBase(c, al, j, am, ref o);
											if(InstantReviewWorkersPool.Instance.IsStopped) return true;
										}
									}
								}
							}
						} finally {
							ae.Clear();
						}
					} else {
						// This branch runs when parse information exists but has no compilation
						// unit, and the failure is logged rather than thrown.
						System.Exception an = new Exception(string.Format(NoParseInfoMessage, c.FullName));
						var ao = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						ao.LogExceptionHandler(an);
					}
				}
				var ap = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
				// When this property is on, StyleCop validation covers d's lines from start to
				// end, whether or not parse information was found.
				if(ap.GetProperty("InstantReviewIncludeStyleCopRules", false)) {
					ValidateFile(c, d.StartLine, d.EndLine);
				}
			} catch(TalreLio.CodeItRight.Exceptions.MaxViolationsExceedException) {
				return false;
			} catch(System.Exception ex) {
				var ar = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
				ar.LogExceptionHandler(ex);
			}
			LogUnhandledException("AnalyzeService -> InternalAnalyzeProjectFileCodeElements -> Analyzed project file");
			return true;
		}

		/// <summary>
		/// Dispatches on ClassType. h is written only in the Class case, set to whether the class
		/// is a web service, and such a class gets no class analysis. Module breaks out of the
		/// switch to reach AnalyzeModule, and unknown kinds do nothing.
		/// </summary>
		private void AnalyzeClassBase(TalreLio.CodeObjectModel.Reflection.IProjectFile a, TalreLio.CodeObjectModel.Reflection.IClassBase c, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] d, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] e, ref bool h) {
			switch(c.ClassType) {
				case TalreLio.CodeObjectModel.Reflection.ClassType.Class:
					h = ExclusionFilter.IsWebServiceClass(c as TalreLio.CodeObjectModel.Reflection.IClass);
					if(h) return;
					// h is always false at this point, because a true value returned above.
					AnalyzeClass(c as TalreLio.CodeObjectModel.Reflection.IClass, a, d, e, h);
					return;
				case TalreLio.CodeObjectModel.Reflection.ClassType.Interface:
					AnalyzeInterface(c as TalreLio.CodeObjectModel.Reflection.IInterface, a, d, e);
					return;
				case TalreLio.CodeObjectModel.Reflection.ClassType.Struct:
					AnalyzeStruct(c as TalreLio.CodeObjectModel.Reflection.IStruct, a, d, e);
					return;
				case TalreLio.CodeObjectModel.Reflection.ClassType.Enum:
					AnalyzeEnum(c as TalreLio.CodeObjectModel.Reflection.IEnum, a, d, e);
					return;
				case TalreLio.CodeObjectModel.Reflection.ClassType.Delegate:
					AnalyzeDelegate(c as TalreLio.CodeObjectModel.Reflection.IDelegate, a, d, e);
					return;
				case TalreLio.CodeObjectModel.Reflection.ClassType.Module:
					break;
				default:
					return;
			}
			AnalyzeModule(c as TalreLio.CodeObjectModel.Reflection.IModule, a, d, e);
		}

		private void AnalyzeEnvironment() {
			// The environment is analysed against the first project of the open solution, or with
			// no project when no solution is open or it has no projects; results go straight into
			// violations.
			var a = visualStudioCache.Invoke();
			var c = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
			TalreLio.CodeObjectModel.Reflection.IProject d = null;
			if(c.CurrentOpenSolution != null) {
				if(c.CurrentOpenSolution.Projects != null) {
					if(c.CurrentOpenSolution.Projects.Count > 0) {
						d = c.CurrentOpenSolution.Projects[0];
					}
				}
			}
			var e = ResolveRules(a, null, d, null, null, null);
			if(e != null && e.Length > 0) {
				violations.AddRange(e);
			}
		}

		private void AnalyzeSolution2(TalreLio.CodeObjectModel.Reflection.ISolution a) {
			// The first project of the solution, if any, is the context for the solution-level
			// rules.
			TalreLio.CodeItRight.Sdk.Core.Reflection.ISolutionInfo c = solutionCache.Invoke(a);
			TalreLio.CodeObjectModel.Reflection.IProject d = null;
			if(a != null) {
				if(a.Projects != null) {
					if(a.Projects.Count > 0) {
						d = a.Projects[0];
					}
				}
			}
			var e = ResolveRules(c, null, d, null, null, null);
			if(e != null && e.Length > 0) {
				violations.AddRange(e);
			}
		}

		private void AnalyzeProject4(TalreLio.CodeObjectModel.Reflection.IProject a, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] c) {
			// Project-level rules receive c as the project's suppression list, and the results go
			// through AddViolations.
			var d = projectCache.Invoke(a);
			var e = ResolveRules(d, null, a, c, null, null);
			if(e != null) {
				if(e.Length > 0) {
					AddViolations(e);
				}
			}
		}

		private void AnalyzeProjectFile(TalreLio.CodeObjectModel.Reflection.IProjectFile a, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] c) {
			var d = projectFileCache.Invoke(a);
			// The file's own project is the context, and c serves as its suppression list.
			var e = ResolveRules(d, a, a.Project, c, null, null);
			if(e != null) {
				if(e.Length > 0) {
					AddViolations(e);
				}
			}
		}

		private void AnalyzeNamespace(TalreLio.CodeObjectModel.Reflection.INamespace a) {
			// Every namespace but the global one is analysed, and only when it has projects.
			if(a.Name != parserService.GlobalNamespace) {
				// A namespace whose name equals any project's RootNamespace returns here without
				// analysis.
				if(a.Projects != null) {
					if(a.Projects.Count > 0) {
						var c = a.Projects;
						for(int d = c.Count, e = 0; e < d; e++) {
							if(c[e].RootNamespace == a.Name) return;
						}
					}
				}
				// Only namespaces that contain inner types reach rule resolution.
				if(a.InnerTypes != null) {
					if(a.InnerTypes.Count > 0) {
						LogUnhandledException(string.Concat("AnalyzeService -> AnalyzeNamespace -> namespace: ", a.FullyQualifiedName == null ? "_null" : a.FullyQualifiedName));
						var h = namespaceCache.Invoke(a);
						TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] i = null;
						TalreLio.CodeObjectModel.Reflection.IProject j = null;
						if(a.Projects != null) {
							if(a.Projects.Count > 0) {
								j = a.Projects[0];
								// The suppress rules of every project are merged into one array;
								// for example, projects with 2 and 3 rules give an i of 5 entries.
								// The first project stays the context, and with no projects both i
								// and j stay null.
								System.Collections.ArrayList k = new ArrayList();
								for(int l = a.Projects.Count, m = 0; m < l; m++) {
									var n = a.Projects[m];
									TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] o = ExclusionFilter.GetProjectSuppressRules(n);
									if(o != null) {
										for(int p = o.Length, q = 0; q < p; q++) {
											k.Add(o[q]);
										}
									}
								}
								i = new TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[k.Count];
								k.CopyTo(i);
							}
						}
						var r = ResolveRules(h, null, j, i, null, null);
						if(r != null && r.Length > 0) {
							violations.AddRange(r);
						}
					}
				}
			}
		}

		private void AnalyzeComment(TalreLio.CodeObjectModel.Reflection.IComment a, int c, TalreLio.CodeObjectModel.Reflection.IProjectFile d, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] e) {
			// The log shows the comment's start line, or -1 when it has no region.
			LogUnhandledException(string.Concat("AnalyzeService -> AnalyzeComment -> Comment line: ", ((TalreLio.CodeObjectModel.Reflection.IScope)a).Region == null ? "-1" : $"{((TalreLio.CodeObjectModel.Reflection.IScope)a).Region.StartLine}"));
			// c is the comment's index in its collection and goes to the cache along with the
			// file; ResolveRules is given no project.
			var h = commentCache.Invoke(a, c, d);
			var i = ResolveRules(h, d, null, e, null, null);
			if(i != null && i.Length > 0) {
				AddViolations(i);
			}
		}

		private void AnalyzeXmlComment(TalreLio.CodeObjectModel.Reflection.IComment a, int c, TalreLio.CodeObjectModel.Reflection.IProjectFile d, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] e) {
			LogUnhandledException(string.Concat("AnalyzeService -> AnalyzeXmlComment -> Comment line: ", ((TalreLio.CodeObjectModel.Reflection.IScope)a).Region == null ? "-1" : $"{((TalreLio.CodeObjectModel.Reflection.IScope)a).Region.StartLine}"));
			// The index and file go to the XML comment cache in the same way as for plain
			// comments.
			var h = xmlCommentCache.Invoke(a, c, d);
			var i = ResolveRules(h, d, null, e, null, null);
			if(i != null && i.Length > 0) {
				AddViolations(i);
			}
		}

		private void AnalyzeModule(TalreLio.CodeObjectModel.Reflection.IModule a, TalreLio.CodeObjectModel.Reflection.IProjectFile c, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] d, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] e) {
			LogUnhandledException(string.Concat("AnalyzeService -> AnalyzeModule -> Module: ", a.FullyQualifiedName));
			var h = moduleCache.Invoke(a);
			// Module and class analysis pass the enclosing file and two suppression lists: d from
			// the caller and e from the type's own attributes.
			var i = ResolveRules(h, c, null, d, e, null);
			if(i != null) {
				if(i.Length > 0) {
					AddViolations(i);
				}
			}
		}

		private void AnalyzeClass(TalreLio.CodeObjectModel.Reflection.IClass a, TalreLio.CodeObjectModel.Reflection.IProjectFile c, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] d, TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] e, bool h) {
			LogUnhandledException(string.Concat("AnalyzeService -> AnalyzeClass -> Class: ", a.FullyQualifiedName));
			// The class rule input comes from classCache and is resolved in the same way as for
			// modules.
			var i = classCache.Invoke(a);
			var j = ResolveRules(i, c, null, d, e, null);
			if(j != null) {
				if(j.Length > 0) {
					AddViolations(j);
				}
			}
		}
	}

#pragma warning restore 1591
}
