/*
 * Provides a base for add-in commands and a collection that holds them by id. AddinAbstractCommand
 * looks up host objects such as the application object, package and project services through
 * ServiceManager.Services on each call, except the window wrapper, which is cached once it can be
 * built. Subclasses supply HandleCommand and CommandFlags, since the base HandleCommand throws.
 * CommandCollection keeps commands in a growing array plus a hashtable from each id to its array
 * slot, and Clear disposes every stored command before dropping both.
 */
namespace DocumentationMaintenance
{
  using System;
  using EnvDTE80;
  using TalreLio.Core.Utils;
  using TalreLio.Core.Services;
  using TalreLio.CodeObjectModel.Reflection;

  internal class AddinAbstractCommand : IDisposable 
	{
    protected uint commandId;
    protected GrowlMessageService hostService;
    /// <summary>
    /// Starts as IntPtr.Zero and is only changed through WindowHandle(IntPtr) or reset to zero by
    /// ReleaseResources.
    /// </summary>
    protected IntPtr windowHandle;

    private WinWrapper winWrapper;
    private bool disposed;

    public AddinAbstractCommand() 
    {
      this.windowHandle = IntPtr.Zero;

      this.hostService =
        (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
    }

    internal EnvDTE80.DTE2 ApplicationObject
    {
      get
      {
      IAmbienceAddInService aaao = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

      if (aaao != null)
        return aaao.ApplicationObject;

      return null;
      }
    }

    /// <summary>
    /// Builds the wrapper lazily and caches it only when the AmbienceAddInService and its
    /// ApplicationObject are both present; otherwise it returns null and tries again on the next
    /// call. It looks up the concrete AmbienceAddInService type, not the IAmbienceAddInService
    /// interface used by ApplicationObject.
    /// </summary>
    internal WinWrapper GetWinWrapper()
    {
      if (this.winWrapper == null)
      {
        AmbienceAddInService aaa = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

        if (aaa != null)
        {
          if (aaa.ApplicationObject != null)
          {
            this.winWrapper = new WinWrapper();
            this.winWrapper.applicationObject = aaa.ApplicationObject;
          }
        }
      }

      return this.winWrapper;
    }

    public IntPtr WindowHandle()
    {
      return this.windowHandle;
    }

    public void WindowHandle(IntPtr value)
    {
      this.windowHandle = value;
    }

    public uint CommandId2()
    {
      return this.commandId;
    }

    public virtual Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags()
    {
      return 0;
    }

    protected internal void RecordFirstUse()
    {
      this.RecordFirstUse(false);
    }

    /// <summary>
    /// Runs only when TalreLio.Core.Constants.VersionAsInt is 15 or higher. Unless forced, it
    /// writes the current time, formatted with "g", only when the stored value is missing or empty,
    /// so repeated calls keep the first value. Forcing overwrites it and also stores "1" under a
    /// second key. Any exception, including a missing settings service, is logged and not rethrown.
    /// </summary>
    protected internal void RecordFirstUse(bool forced)
    {
      try
      {
        if (TalreLio.Core.Constants.VersionAsInt >= 15)
        {
          XmlUserSettingsService rs = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
          string first = rs.GetInstanceStringProperty(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob006), string.Empty);

          if (forced || string.IsNullOrEmpty(first))
          {
            rs.SetInstanceCryptedProperty(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob006),
              DateTime.Now.ToString("g"));

            if (forced)
              rs.SetInstanceCryptedProperty(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob007), "1");
          }
        }
      }
      catch (Exception e)
      {
        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("RecordFirstUse: ", e);
      }
    }

    /// <summary>
    /// Returns false both when the property service is missing and when the EnableSpellChecking
    /// property is not set.
    /// </summary>
    protected internal static bool IsSpellCheckingEnabled()
    {
      IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

      if (ps != null)
        return ps.GetProperty("EnableSpellChecking", false);

      return false;
    }

    #region Object Overrides [IDisposable]

    /// <summary>
    /// Base implementation always throws, so every command that can be executed must override it.
    /// </summary>
    public virtual void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Returns true only when all of these hold: the package service exists, it yields an
    /// IVsSolution, that solution is open, its status is above 0, and the project service's current
    /// solution has at least one project. Every other path logs which check failed and returns
    /// false.
    /// </summary>
    protected internal bool IsSolutionOpened() 
    {
      IPackageService ps = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
      if (ps != null)
      {
        Microsoft.VisualStudio.Shell.Interop.IVsSolution solution = (Microsoft.VisualStudio.Shell.Interop.IVsSolution)ps.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution));

        if (solution == null)
        {
          TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddinAbstractCommand->IsSolutionOpened: vsSolution is null.");
          return false;
        }

        if (!SolutionProperties.IsSolutionOpen(solution))
        {
          TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddinAbstractCommand->IsSolutionOpened: solution is not open.");
          return false;
        }

        if (SolutionProperties.GetSolutionStatus(solution) > 0)
        {
          IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

          if (projectService.CurrentOpenSolution != null)
            if (projectService.CurrentOpenSolution.Projects != null)
              if (projectService.CurrentOpenSolution.Projects.Count > 0)
                return true;

          TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddinAbstractCommand->IsSolutionOpened: projectService solution is empty.");

          // Listing project names is only diagnostic, so its failure is logged and the method
          // still returns false.
          try
          {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Opened projects: " + string.Join(";", SolutionProperties.GetSolutionProjectNames(solution)));
          }
          catch(Exception ex)
          {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
          }
        }
        else
        {
          TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddinAbstractCommand->IsSolutionOpened: solution projects count is 0.");
        }
      }
      else
      {
        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("AddinAbstractCommand->IsSolutionOpened: packageService is null.");
      }

      return false;
    }

		/// <summary>
		/// The disposed flag makes repeated calls no-ops. GC.SuppressFinalize is called only on the
		/// Dispose path (disposing true).
		/// </summary>
		protected virtual void ReleaseResources(bool disposing) 
		{
			if (!this.disposed)
      {
        this.disposed = true;

        if (this.windowHandle != IntPtr.Zero)
          this.windowHandle = IntPtr.Zero;

        if (disposing)
          GC.SuppressFinalize(this);
      }
		}

		public void Dispose() 
		{
			this.ReleaseResources(true);
		}

		#endregion
	}

  [System.Reflection.DefaultMember("Item")]
  internal class CommandCollection 
	{
    private const int DefaultCapacity = 10;

    /// <summary>
    /// Slots from 0 to count - 1 hold commands; indexById maps each id to its slot.
    /// </summary>
    private AddinAbstractCommand[] commands;
    private int count;
    private System.Collections.Hashtable indexById;

    public CommandCollection() {}

    public CommandCollection(int capacity)
    {
      this.commands = new AddinAbstractCommand[capacity];
    }

    internal AddinAbstractCommand[] Items()
    {
      return this.commands;
    }

    public bool ContainsId(uint id) 
		{
			if (this.indexById == null)
        return false;

      return this.indexById.ContainsKey(id);
		}

    /// <summary>
    /// The first add after construction or Clear allocates DefaultCapacity slots and a new
    /// hashtable, replacing any array from the capacity constructor. A duplicate id repoints the
    /// hashtable to the new slot, while the old command stays in the array and is still disposed by
    /// Clear.
    /// </summary>
    public void Add(uint id, AddinAbstractCommand command)
    {
      if (this.count == 0)
      {
        this.commands = new AddinAbstractCommand[DefaultCapacity];
        this.indexById = new System.Collections.Hashtable();
      }
      else if (this.count == this.commands.Length)
      {
        // With 10 slots full, the 11th add doubles the array to 20 before storing.
        this.Grow();
      }

      this.indexById[id] = this.count;
      this.commands[this.count] = command;
      this.count++;
    }

    public void Add(AddinAbstractCommand command)
    {
      this.Add(command.CommandId2(), command);
    }

    public int Count()
    {
      return this.count;
    }

    public AddinAbstractCommand FindById(uint id)
    {
      if (this.indexById == null)
        return null;

      if (this.indexById.ContainsKey(id))
        return this.commands[(int)this.indexById[id]];

      return null;
    }

    /// <summary>
    /// Replaces the command in place when the id is known. Otherwise it appends under
    /// command.CommandId2(), not under the id passed in.
    /// </summary>
    public void SetById(uint id, AddinAbstractCommand command)
    {
      if (this.indexById != null && this.indexById.ContainsKey(id))
      {
        this.commands[(int)this.indexById[id]] = command;
      }
      else
      {
        this.Add(command.CommandId2(), command);
      }
    }

    /// <summary>
    /// Disposes only the first count entries. The array and hashtable are both dropped, so the
    /// collection returns to its freshly constructed state.
    /// </summary>
    public void Clear()
    {
      this.indexById = null;

      if (this.commands != null)
        for (int i = 0; i < this.count; i++)
          this.commands[i].Dispose();

      this.ClearArray();
      this.count = 0;
    }

    private void Grow()
    {
      AddinAbstractCommand[] newArray = new AddinAbstractCommand[this.commands.Length * 2];
      System.Array.Copy(this.commands, 0, newArray, 0, this.count);
      // Runs after the copy, so it only empties and releases the old array, and the new array
      // keeps the references.
      this.ClearArray();
      this.commands = newArray;
    }

    private void ClearArray()
    {
      if (this.commands != null)
      {
        int length = this.commands.Length;

        if (length > 0)
        {
          for (int i = 0; i < length; i++)
            this.commands[i] = null;
        }

        this.commands = null;
      }
    }
  }
}
