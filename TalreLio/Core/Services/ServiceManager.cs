using System;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;

namespace TalreLio.Core.Services
{
	/// <summary>
	/// Process-wide registry of add-in services, kept in the order they were added; reached only
	/// through Services.
	/// </summary>
	public sealed class ServiceManager
	{
		private ServicesArray services;
		private ServiceDictionary cachedServices;

		private ServiceManager()
		{
			services = new ServicesArray();
			cachedServices = new ServiceDictionary();
		}

		private static ServiceManager servicesInstance = new ServiceManager();

		public static ServiceManager Services
		{
			get
			{
				return servicesInstance;
			}
		}

		/// <summary>
		/// The IDE main window, as owner of the add-in's dialogs; without the ambience service the
		/// dialogs get no owner.
		/// </summary>
		public static IWin32Window MainWindow
		{
			get
			{
				WinWrapper mainWindow = new WinWrapper();
				IAmbienceAddInService ambience = (IAmbienceAddInService)servicesInstance.GetService(typeof(IAmbienceAddInService));
				if (ambience != null) {
					mainWindow.applicationObject = ambience.ApplicationObject;
				}
				return mainWindow;
			}
		}
		
		/// <summary>
		/// Services start in the order they were added, so a service may rely on those registered
		/// before it.
		/// </summary>
		public void InitializeServices()
		{
			int count = services.Count;
			for (int i = 0; i < count; ++i) {
				services[i].InitializeService();
			}
		}

		/// <summary>
		/// Services unload in reverse order of addition, and an exception from one is swallowed so
		/// the rest still unload. Both the list and the lookup cache are emptied afterwards.
		/// </summary>
		public void UnloadAllServices()
		{
			for (int i = services.Count - 1; i >= 0; --i) {
				IService service = services[i];
				try {
					service.UnloadService();
				} catch {
				}
			}
			
			services.Clear();
			
			cachedServices.Clear();
		}

		public void AddService(IService service)
		{
			services.Add(service);
		}

		/// <summary>
		/// Proffers a service that is no IService (a tool window, ...) through the package set by
		/// SetPackage, so the package's GetService finds it; without a package it is not proffered.
		/// </summary>
		public void AddService(Type serviceType, ServiceCreatorCallback callback, object owner)
		{
			if (package != null) {
				package.AddService(serviceType, callback);
			}
		}

		private static IServiceContainer package;

		/// <summary>
		/// The package that hosts the add-in; AddService(Type, ...) proffers through it.
		/// </summary>
		public static void SetPackage(IServiceContainer hostPackage)
		{
			package = hostPackage;
		}

		public void AddServices(IService[] services)
		{
			int count = services.Length;
			for (int i = 0; i < count; ++i) {
				IService service = services[i];
				AddService(service);
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			for (int i = services.Count - 1; i >= 0; --i) {
				IService service = services[i];
				try {
					sb.Append(service.GetType().ToString());
					sb.Append(";");
				} catch {
				}
			}
			
			return sb.ToString();
		}
		
		/// <summary>
		/// True when obj implements aT as an interface or is of type aT or a class derived from it.
		/// </summary>
		static bool matchTypes(Type aT, IService obj)
		{
			Type objT = obj.GetType();
			
			Type[] interfaceT = objT.GetInterfaces();
			
			for (int i = 0; i < interfaceT.Length; ++i)
				if (interfaceT[i] == aT)
					return true;
			
			while (true)
			{
				if (objT == typeof(object))
					return false;
				
				if (objT == aT)
					return true;
				
				objT = objT.BaseType;
			}
		}

		/// <remarks>
		/// Returns the service object that implements the given service type.
		/// </remarks>
		public IService GetService(Type serviceType)
		{
			IService foundService = cachedServices[serviceType];
			if (foundService != null) {
				return foundService;
			}
			int count = services.Count;
			for (int i = 0; i < count; ++i) {
				IService service = services[i];
				if (matchTypes(serviceType, service)) {
					cachedServices[serviceType] = service;
					return service;
				}
			}
			
			return null;
		}

		public T GetService<T>() where T : class
		{
			return GetService(typeof(T)) as T;
		}
	}
}
