/*
 * Keeps per-solution settings in two stores, the lvl2Properties Hashtable and the decentPtes
 * Dictionary, and saves them to an XML file whose path is the solution's location plus serviceExt.
 * InitializeService creates the Hashtable and subscribes to the project service's solution opened
 * and closed events, and UnloadService unsubscribes and discards it. Opening a solution loads the
 * file: the IgnoreFilePatterns list becomes one pipe-joined "ExcludeFilePatterns" property, and
 * the children of GeneralProperties go into decentPtes. Closing a solution writes the same shape
 * back. If the file has no IgnoreFilePatterns element, default patterns are applied, and when only
 * those defaults are present nothing is written. The string and bool GetProperty/SetProperty
 * overloads need InitializeService to have run first, because the Hashtable is created there.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using System.IO;
using System.Xml;
using System.Collections;
namespace DocComments
{
    class SolutionPropertyService : TalreLio.Core.Services.AbstractService, TalreLio.CodeObjectModel.Reflection.ISolutionPropertyService
    {
        /// <summary>
        /// Appended directly to the solution's full Location, so the settings file sits beside the
        /// solution file and starts with its complete name.
        /// </summary>
        const string serviceExt = ".GhostDoc.xml";
        /// <summary>
        /// Null until InitializeService and null again after UnloadService; in practice it holds
        /// the pipe-joined "ExcludeFilePatterns" value.
        /// </summary>
        Hashtable lvl2Properties;
        /// <summary>
        /// Created with the instance, so the cached accessors work before InitializeService; it is
        /// filled from the GeneralProperties element and written back there.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> decentPtes = new System.Collections.Generic.Dictionary<string, string>();
        public SolutionPropertyService()
        {
           
        }
        /// <summary>
        /// The stored value is read with an "as" cast, so a stored value that is not a string
        /// yields null rather than the default; a null or empty key always returns the default.
        /// </summary>
        public string GetProperty(string key, string defaultvalue)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (lvl2Properties.Contains(key))
                {
                    return lvl2Properties[key] as string;
                }
            }
            return defaultvalue;
        }

        /// <summary>
        /// bool.TryParse accepts "true"/"False" in any case with surrounding whitespace; a missing
        /// key in decentPtes or text such as "yes" or "1" falls back to b.
        /// </summary>
        public bool GetCachedProperty(string a, bool b)
        {
            bool result;
            if (decentPtes.ContainsKey(a))
            {
                if (bool.TryParse(Convert.ToString(decentPtes[a]), out result))
                {
                    return result;
                }
            }
            return b;
        }
        /// <summary>
        /// Parses the stored value's ToString() the same way as GetCachedProperty, so "True" gives
        /// true and "1" gives defaultvalue.
        /// </summary>
        public bool GetProperty(string key, bool defaultvalue){
            bool result;
            if (!string.IsNullOrEmpty(key))
            {
                if (lvl2Properties.Contains(key))
                {
                    if (bool.TryParse(lvl2Properties[key].ToString(), out result))
                    {
                        return result;
                    }
                }
            }
            return defaultvalue; 
        }
        /// <summary>
        /// Inserts or overwrites; a null or empty key is ignored without error.
        /// </summary>
        public void SetProperty(string key, string val)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (lvl2Properties.Contains(key))
                {
                    lvl2Properties[key] = val;
                }
                else
                    lvl2Properties.Add(key, val);
            }
        }

        /// <summary>
        /// Inserts or replaces the entry for a; unlike SetProperty, there is no empty-key check
        /// here.
        /// </summary>
        public void SetCachedProperty(string a, string b)
        {
           
                if (!decentPtes.ContainsKey(a))
                {
                    decentPtes.Add(a, b);
                }
                else
                    decentPtes[a] = b;
            
        }
        public override void InitializeService()
        {
            base.InitializeService();
            // Created before the event subscriptions so the handlers always find a store.
            lvl2Properties = new Hashtable();            
            TalreLio.CodeObjectModel.Reflection.IProjectService projService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            // Without a project service no events are attached, so properties are never loaded
            // from or saved to disk.
            if ((projService != null))
            {
                projService.SolutionOpened += new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionOpened);
                projService.SolutionClosed += new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionClosed);
            }
        }
        public override void UnloadService()
        {
            base.UnloadService();
            TalreLio.CodeObjectModel.Reflection.IProjectService projService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            if ((projService != null))
            {
                // Removing with freshly built delegates works because delegate equality compares
                // target and method, not instance.
                projService.SolutionOpened -= new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionOpened);
                projService.SolutionClosed -= new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionClosed);
            }
            // After this, the lvl2Properties-based accessors cannot be used until
            // InitializeService runs again.
            lvl2Properties.Clear();
            lvl2Properties = null;
        }
        void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            if ((projService != null))
            {
                // The path comes from the service's CurrentOpenSolution, not from e.Solution as in
                // OnSolutionOpened.
                if (projService.CurrentOpenSolution != null)
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(projService.CurrentOpenSolution.Location + serviceExt);
                    WriteProperty(fi);
                }
            }
        }
        void OnSolutionOpened(object sender, SolutionEventArgs e)
        {
            // Failures while reading, such as an unreadable file, are logged through the
            // handled-exception service instead of reaching whoever raised the event.
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(e.Solution.Location + serviceExt);
                ReadPrpoerty(fi);
            }
            catch (Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService excService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                excService.LogExceptionHandler(ex);
            }
        }
        void ReadPrpoerty(System.IO.FileInfo targetFile)
        {
            // Stays true unless an IgnoreFilePatterns element is found, so a missing file, an
            // empty file, bad XML or a missing element all end in DefaultPropertyEntries.
            bool reset = true;
            lock (this)
            {
                // Only lvl2Properties is cleared; keys already in decentPtes keep their current
                // values, because the loop below adds only keys that are absent.
                lvl2Properties.Clear();
                if ((targetFile.Exists))
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read settings from file \"" + targetFile.FullName + "\"");
                    string s = null;
                    
                    using (FileStream fs = targetFile.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            s = sr.ReadToEnd();
                        }
                    }

                    if (!string.IsNullOrEmpty(s))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, LoadXml does not fetch external DTDs or entities.
                            doc.XmlResolver = null;
                            doc.LoadXml(s);
                            if ((doc.DocumentElement != null))
                            {
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read //IgnoreFilePatterns");
                                // "//" searches the whole document, so the element may sit at any
                                // depth; only the first match is used.
                                XmlNode filterNode = doc.DocumentElement.SelectSingleNode("//IgnoreFilePatterns");
                                if ((filterNode != null))
                                {
                                    reset = false;
                                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read //IgnoreFilePattern");
                                    // Only direct IgnoreFilePattern children count; an empty list
                                    // still stores "" under ExcludeFilePatterns and still prevents
                                    // the reset.
                                    XmlNodeList lst = filterNode.SelectNodes("IgnoreFilePattern");
                                    if ((lst != null))
                                    {
                                        string[] filterVals = (string[])Array.CreateInstance(typeof(string), lst.Count);
                                        for (int n = 0; (n < lst.Count); n = (n + 1))
                                        {
                                            XmlElement exEle = (XmlElement)lst[n];
                                            filterVals[n] = exEle.InnerText;
                                        }
                                        // For example, the patterns "*.min.js" and "jquery*.js"
                                        // become "*.min.js|jquery*.js", the form WriteProperty
                                        // splits on '|'.
                                        SetProperty("ExcludeFilePatterns", string.Join("|", filterVals));
                                    }
                                }
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read //GeneralProperties");
                                XmlNode nodeAdditionalProperties = doc.DocumentElement.SelectSingleNode("//GeneralProperties");
                                if ((nodeAdditionalProperties != null))
                                {
                                    foreach (XmlNode nd in nodeAdditionalProperties.ChildNodes)
                                    {
                                        // Reverses the XmlConvert.EncodeName in WriteProperty, so
                                        // a key containing a space round-trips through the element
                                        // name _x0020_.
                                        string key = XmlConvert.DecodeName(nd.Name);
                                        // When an element name repeats, the first occurrence wins.
                                        if (!decentPtes.ContainsKey(key))
                                        {
                                            decentPtes.Add(key, nd.InnerText);
                                        }
                                    }
                                }

                            }
                        }
                        catch (Exception be)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Read: ", be); 
                        }
                    }
                }
                else
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler ("SolutionPropertyService->Read-> no property file: " + targetFile.FullName); 

            }
            // The defaults are applied after the lock is released; SetProperty itself takes no
            // lock.
            if (reset)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read-> set defaults.");
                DefaultPropertyEntries();
            }
        }
        void WriteProperty(System.IO.FileInfo targetFile)
        {
            // A store holding only the default patterns is not saved, and an existing file is left
            // untouched in that case.
            if (IsPropertyResetable()) return;
            if (!(targetFile.Directory.Exists))
            {
                try
                {
                    targetFile.Directory.Create();
                }
                catch (Exception e)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 1 : ", e); 
                }
            }
            if ((targetFile.Exists))
            {
                try
                {
                    // A failed delete is only logged; the truncation below still overwrites the
                    // content.
                    targetFile.Delete();
                }
                catch (Exception e)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 2 : ", e); 
                }
            }
            if ((lvl2Properties != null))
            {
                // An empty lvl2Properties leaves the file deleted and not recreated, and
                // decentPtes is not written either.
                if ((lvl2Properties.Count > 0))
                {
                    try
                    {
                        using (FileStream fs = targetFile.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
                        {
                            // Truncates in case the file survived the delete, so no old bytes
                            // remain past the new content.
                            fs.SetLength(0);
                            using (StreamWriter sw =
                            new StreamWriter(fs))
                            {
                                sw.WriteLine("<GhostDoc>");
                                sw.WriteLine("  <IgnoreFilePatterns>");
                                string exData = GetProperty("ExcludeFilePatterns", string.Empty);
                                if (!string.IsNullOrEmpty(exData))
                                {
                                    // RemoveEmptyEntries drops empty segments, e.g. "a||b" yields
                                    // two IgnoreFilePattern elements.
                                    string[] filters = exData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                    if ((filters != null))
                                    {
                                        if (filters.Length > 0)
                                        {
                                            foreach (string filter in filters)
                                            {
                                                sw.WriteLine("    <IgnoreFilePattern>" + filter + "</IgnoreFilePattern>");
                                            }
                                        }
                                    }
                                }
                                sw.WriteLine("  </IgnoreFilePatterns>");
                                sw.WriteLine("  <GeneralProperties>");
                                if (decentPtes != null)
                                {
                                    foreach (string key in decentPtes.Keys)
                                    {
                                        // Turns keys that are not legal element names into legal
                                        // ones, which ReadPrpoerty decodes again.
                                        string elementName = XmlConvert.EncodeName(key);
                                        // SecurityElement.Escape replaces <, >, &, " and ' with
                                        // entities, so values survive a reload as InnerText.
                                        sw.WriteLine("  <" + elementName + ">" + System.Security.SecurityElement.Escape(decentPtes[key]) + "</" + elementName + ">");
                                    }
                                }
                                sw.WriteLine("  </GeneralProperties>");
                                sw.WriteLine("</GhostDoc>");
                                sw.Flush();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 3 : ", e); 
                    }
                }
            }
        }
        void DefaultPropertyEntries()
        {
            // Applied whenever the file provides no IgnoreFilePatterns element;
            // IsPropertyResetable compares against this same string.
            this.SetProperty("ExcludeFilePatterns", "*.min.js|jquery*.js");
        }
        /// <summary>
        /// Only lvl2Properties is checked; a single ExcludeFilePatterns entry equal to the defaults
        /// makes WriteProperty skip saving, and decentPtes is not consulted.
        /// </summary>
        bool IsPropertyResetable()
        {
            if ((lvl2Properties != null))
            {
                if (lvl2Properties.Count == 1)
                {
                    if (string.Equals(GetProperty("ExcludeFilePatterns", "*.min.js|jquery*.js"), "*.min.js|jquery*.js"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
