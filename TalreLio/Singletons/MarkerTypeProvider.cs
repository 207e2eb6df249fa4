using System;


using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Markers;

namespace Singletons
{
    /// <summary>
    /// This GUID is the class identity the editor uses to reach the provider, so changing it breaks
    /// the registration for every marker type listed below.
    /// </summary>
    [Guid("977FE6E2-552D-4db6-8A70-4414F52CFFE8")]
    sealed class MarkerTypeProvider : IVsTextMarkerTypeProvider
    {
        #region IVsTextMarkerTypeProvider Members

        /// <summary>
        /// Returns an instance of the management object for our marker types.
        /// </summary>
        /// <param name="pguidMarker">
        /// [in] The GUID that represents a marker type
        /// </param>
        /// <param name="ppMarkerType">
        /// [out] Returns an IVsTextMarkerType interface in the parameter ppMarkerType
        /// </param>
        /// <returns>
        /// S_OK if the method succeeds
        /// </returns>
        /// <remarks>
        /// Editor calls GetInstance on an IVsTextMarkerTypeProvider object to retrieve an instance of the management object for the 
        /// marker type. GetInstance communicates the GUID of the marker type as an IN parameter in the pguidMarker parameter. 
        /// For marker types provided by packages, the ppMarkerType parameter of returns an instance of the object installed with 
        /// the package that implements the marker type. To shortcut the process of registering new marker types and providing 
        /// aggregation support for the Editor for your provider objects, implement the IVsTextMarkerTypeProvider                                                                                  
        /// interface in a single COM class, marker provider factory. The Editor can call GetInstance on the singleton marker provider 
        /// factory class to retrieve an instance of a marker type. 
        /// </remarks>
        public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
        {
            // ppMarkerType is cleared first so that a GUID matching none of the branches below
            // comes back as null rather than unassigned.
            ppMarkerType = null;

            // Each product GUID maps to exactly one singleton marker type, so the editor gets the
            // same object every time it asks for that GUID.
            if (pguidMarker == Analysis.VersionInfo.GuidCommandSet)
            {
                ppMarkerType = CustomMarker1Type.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidToolWindow)
            {
                ppMarkerType = CustomMarker2Type.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidOptionsPage)
            {
                ppMarkerType = CriticalErrorMarkerType.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidReportPage)
            {
                ppMarkerType = ErrorMarkerType.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidEventSink)
            {
                ppMarkerType = CriticalWarningMarkerType.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidSettingsStore)
            {
                ppMarkerType = WarningMarkerType.Instance;
            }            
            else if (pguidMarker == Analysis.VersionInfo.GuidResultsGrid)
            {
                ppMarkerType = InformationMarkerType.Instance;
            }
            else if (pguidMarker == Analysis.VersionInfo.GuidStatusBar) 
            {
                // The fully qualified name is used here, while every other branch relies on the
                // using directive for the same namespace.
                ppMarkerType = TalreLio.CodeItRight.Markers.StyleCopMarkerType.Instance;
            }

            // S_OK is returned even when no GUID matched, so callers have to check ppMarkerType
            // for null rather than rely on the result code.
            return VSConstants.S_OK;
        }

        #endregion
    }
}
