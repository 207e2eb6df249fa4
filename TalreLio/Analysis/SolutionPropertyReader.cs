/*
 * Reads three solution properties through IVsSolution.GetProperty: the project count, whether a
 * solution is open, and the solution's base name. Each method turns a failing HRESULT into an
 * exception with ErrorHandler.ThrowOnFailure and logs it through the handled-exception service. It
 * then still casts and returns the out value.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace Analysis
{
	internal sealed class SolutionPropertyReader
	{
		/// <summary>
		/// The private constructor leaves only the static readers to be used.
		/// </summary>
		private SolutionPropertyReader()
		{
		}

		public static int GetSolutionIntProperty(IVsSolution solution)
		{
			object objTimeout;
			// Queries the project count, and the out value is unboxed as int at the return.
			int hResult = solution.GetProperty((int)__VSPROPID.VSPROPID_ProjectCount, out objTimeout);
			try
			{
				ErrorHandler.ThrowOnFailure(hResult);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.LogExceptionHandler(ex);
			}
			return (int)objTimeout;
		}

		/// <summary>
		/// Returns whether a solution is open.
		/// </summary>
		public static bool GetSolutionBoolProperty(IVsSolution solution)
		{
			object objSolutionSaved;
			int hResult = solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out objSolutionSaved);
			try
			{
				ErrorHandler.ThrowOnFailure(hResult);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.LogExceptionHandler(ex);
			}
			return (bool)objSolutionSaved;
		}
		public static string GetSolutionStringProperty(IVsSolution solution)
		{
			object objSolutionFileName;
			// Reads the solution's base name. A null out value passes through the string cast as
			// null.
			int hResult = solution.GetProperty((int)__VSPROPID.VSPROPID_SolutionBaseName, out objSolutionFileName);
			try
			{
				ErrorHandler.ThrowOnFailure(hResult);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.LogExceptionHandler(ex);
			}
			return (string) objSolutionFileName;
		}
	} //SolutionPropertyReader
}
