/*
 * Builds, once and on demand, a single shared 16x16 image list of code-element and file icons
 * fetched from the resource service. It then maps code-model objects and file names to positions
 * in that list. Type checks pick a base position for classes, interfaces, structs, modules and
 * enums. Members add an access offset of 0 to 3 to their base, matching the plain, Internal,
 * Protected, Private order in which LoadCache adds its groups of four images. File extensions are
 * looked up in a dictionary that LoadCache fills as it appends the file images, and all of this
 * state is static, so every instance shares it until UnloadService or Dispose releases it.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace Analysis
{
	/// <summary>
	/// Service that loads the 16x16 bitmaps for code elements and files and maps them to image indices.
	/// </summary>
	internal sealed class ClassIconService : AbstractService, IDisposable
	{
		/// <summary>
		/// Resource assembly name passed with every GetBitmap call in LoadCache.
		/// </summary>
		private const string _assembly = "TalreLio.CodeItRight";
		#region Constants for bitmap indices

		/// <summary>
		/// Positions in the image list built by LoadCache, which depend on the exact order of its
		/// Add calls; inserting or removing an image there shifts every later position, and these
		/// values must move with it.
		/// </summary>
		private const int _reference16x16 = 3;
		private const int _property16x16 = 45;
		private const int _delegate16x16 = 46;
		private const int _class16x16 = 13;
		private const int _struct16x16 = 17;
		private const int _interface16x16 = 21;
		private const int _enum16x16 = 25;
		private const int _field16x16 = 29;
		private const int _constructor16x16 = 33;
		private const int _event16x16 = 37;
		private const int _constant16x16 = 41;
		private const int _indexer16x16 = 45;
		private const int _method16x16 = 49;
		private const int _module16x16 = 58;

		/// <summary>
		/// Added to a member's base position to select its access variant; GetMemberAction returns
		/// these same numbers, with 0 standing for Public.
		/// </summary>
		private const int _internalOffset = 1;
		private const int _protectedOffset = 2;
		private const int _privateOffset = 3;

		private const int _slnfile16x16 = 55;
		private const int _csprojfile16x16 = 56;
		private const int _aspfile16x16 = 57;

		#endregion

		/// <summary>
		/// Resolved from the service manager each time the cache is built, and set back to null by
		/// UnloadService and Dispose2.
		/// </summary>
		private static IResourceService _resourceService;
		/// <summary>
		/// Null until Images is first read, and null again after UnloadService, so the next read
		/// rebuilds the whole list.
		/// </summary>
		private static ImageList imageListCache;
		public static ImageList Images
		{
			get
			{
				// The first read calls LoadCache; later reads return the same list object.
				if (imageListCache == null)
				{
					LoadCache();
				}
				return imageListCache;
			}
		}
		/// <summary>
		/// These properties expose base positions and access offsets so that callers can compute an
		/// index themselves; for example, ClassKind plus PrivateKind gives 13 + 3 = 16.
		/// </summary>
		public static int PropertyKind
		{
			get { return _property16x16; }
		}
		public static int ReferenceKind
		{
			get { return _reference16x16; }
		}
		public static int DelegateKind
		{
			get { return _delegate16x16; }
		}
		public static int ClassKind
		{
			get { return _class16x16; }
		}
		public static int StructKind
		{
			get { return _struct16x16; }
		}
		public static int InterfaceKind
		{
			get { return _interface16x16; }
		}
		public static int ModuleKind
		{
			get { return _module16x16; }
		}
		public static int EnumKind
		{
			get { return _enum16x16; }
		}
		public static int MethodKind
		{
			get { return _method16x16; }
		}
		/// <summary>
		/// Returns the same value as PropertyKind, and GetKind(IIndexer) also builds on the
		/// property base.
		/// </summary>
		public static int IndexerKind
		{
			get { return _indexer16x16; }
		}
		public static int ConstantKind
		{
			get { return _constant16x16; }
		}
		public static int ConstructorKind
		{
			get { return _constructor16x16; }
		}
		public static int EventKind
		{
			get { return _event16x16; }
		}
		public static int FieldKind
		{
			get { return _field16x16; }
		}
		public static int InternalKind
		{
			get { return _internalOffset; }
		}
		public static int ProtectedKind
		{
			get { return _protectedOffset; }
		}
		public static int PrivateKind
		{
			get { return _privateOffset; }
		}
		/// <summary>
		/// Tests the type interfaces in this order and returns the first match, so an object that
		/// implements several of them gets the earliest one's position. Null, or any other type,
		/// gets -1, which is not a valid image position.
		/// </summary>
		public static int GetKind(IClassInterface classInterface)
		{
			if (classInterface is IClass)
			{
				// class icon
				return _class16x16;
			}
			if (classInterface is IInterface)
			{
				// interface icon
				return _interface16x16;
			}
			if (classInterface is IStruct)
			{
				// struct icon
				return _struct16x16;
			}
			if(classInterface is IModule)
			{
				return _module16x16;
			}
			if (classInterface is IEnum)
			{
				// enum icon
				return _enum16x16;
			}
			return -1;
		}
		/// <summary>
		/// Routes to the typed overload by runtime type; each cast makes the compiler bind to the
		/// matching overload rather than to this one. Any other member type, and null, gets -1.
		/// </summary>
		public static int GetKind(IMember member)
		{
			if (member is IMethod)
			{
				return GetKind((IMethod)member);
			}
			if (member is IProperty)
			{
				return GetKind((IProperty)member);
			}
			// Checked after IProperty, so an object that implements both takes the property
			// overload; both overloads use the same base anyway.
			if (member is IIndexer)
			{
				return GetKind((IIndexer)member);
			}
			if (member is IEvent)
			{
				return GetKind((IEvent)member);
			}
			return -1;
		}

		/// <summary>
		/// Adds the access offset to the method base; for example, Private modifiers give 49 + 3 =
		/// 52 and Protected gives 49 + 2 = 51. A null method gets the plain base, which is the
		/// public variant.
		/// </summary>
		public static int GetKind(IMethod method)
		{
			if (method != null)
			{
				return _method16x16 + ((GetMemberAction(method.Modifiers)));
			}
			else
				return _method16x16;
		}
		public static int GetKind(IProperty property)
		{
			if (property != null)
			{
				return _property16x16 + ((GetMemberAction(property.Modifiers)));
			}
			else
				return _property16x16;
		}
		public static int GetKind(IIndexer indexer)
		{
			if (indexer != null)
			{
				// Indexers share the property base, so an internal indexer yields 45 + 1 = 46.
				return _property16x16 + GetMemberAction(indexer.Modifiers);
			}
			else
				return _property16x16;
		}
		public static int GetKind(IEvent eventinfo)
		{
			if (eventinfo != null)
			{
				// Only the access flags affect the result, so Public combined with Static still
				// yields 37 + 0.
				return _event16x16 + GetMemberAction(eventinfo.Modifiers);
			}
			else
				return _event16x16;
		}

		/// <summary>
		/// Returns the offset added to a member's base index. Public is tested first, so a value
		/// that combines Public with another flag always yields 0; a value with none of the three
		/// flags yields 1 (Internal).
		/// </summary>
		private static int GetMemberAction(MemberModifiers ma)
		{
			if ((ma & MemberModifiers.Public) == MemberModifiers.Public)
			{
				return 0;
			}
			// Protected is tested before Private, so a value carrying both flags yields 2.
			if ((ma & MemberModifiers.Protected) == MemberModifiers.Protected)
			{
				return 2;
			}
			if ((ma & MemberModifiers.Private) == MemberModifiers.Private)
			{
				return 3;
			}
			return 1;
		}

		/// <summary>
		/// Upper-cases the extension with the invariant culture, so "Main.cs" and "MAIN.CS" both
		/// look up ".CS". Extensions not in the dictionary fall back to the UnknownFile entry. The
		/// entries are written in LoadCache, so read Images before calling this.
		/// </summary>
		public static int GetFileImageIndex(string filename)
		{
			string fileExtension = Path.GetExtension(filename).ToUpper(CultureInfo.InvariantCulture);
			if (iconDict.Contains(fileExtension))
			{
				return iconDict[fileExtension];
			}
			else
				return iconDict["UnknownFile"];
		}

		/// <summary>
		/// Maps upper-cased extensions with their leading dot, plus the "UnknownFile" key, to image
		/// positions recorded while LoadCache appends the file images.
		/// </summary>
		private static BitmapIndexDictionary iconDict = new BitmapIndexDictionary();

		/// <summary>
		/// Initializes the service.
		/// </summary>
		public override void InitializeService()
		{
			base.InitializeService();
		}
		private static void LoadCache()
		{
			// The cast requires the registered service to implement IResourceService; because the
			// service is fetched here on every rebuild, one replaced after UnloadService is picked
			// up by the next build.
			_resourceService = (IResourceService)ServiceManager.Services.GetService(typeof(IResourceService));

			// ImageList erzeugen
			imageListCache = new ImageList();
			// 32-bit depth keeps the bitmaps' alpha channel, and ImageList scales any image of a
			// different size to the 16x16 set on the next line.
			imageListCache.ColorDepth = ColorDepth.Depth32Bit;
			imageListCache.ImageSize = new Size(16, 16);

			// ImageList mit den Bildern für die einzelnen Icons befüllen
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Assembly", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.AssemblyOpened", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Library", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Namespace", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.SubTypes", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.SuperTypes", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.FolderClosedBitmap", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.FolderOpenBitmap", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Reference", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ReferenceClosedFolder", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ReferenceOpenFolder", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ResourceFileIcon", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Literal", _assembly));

			// From here, images come in groups of four (plain, Internal, Protected, Private), so
			// base plus access offset selects the variant; the Class group starts at 13.
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Class", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ClassInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ClassProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ClassPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Struct", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.StructInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.StructProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.StructPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Interface", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.InterfaceInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.InterfaceProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.InterfacePrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Enum", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EnumInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EnumProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EnumPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Constant", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ConstantInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ConstantProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ConstantPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Delegate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.DelegateInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.DelegateProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.DelegatePrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Event", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EventInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EventProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.EventPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Field", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.FieldInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.FieldProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.FieldPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Property", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.PropertyInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.PropertyProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.PropertyPrivate", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Method", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.MethodInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.MethodProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.MethodPrivate", _assembly));

			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.SolutionIcon", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Literal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.CSharpProject", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.VBProject", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Using", _assembly));

			// The Module group starts at 58, which is the value ModuleKind returns.
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.Module", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ModuleInternal", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ModuleProtected", _assembly));
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.ClassView.ModulePrivate", _assembly));

			// Each file entry records Images.Count just before its Add, which is exactly the
			// position that image receives, so these indices stay correct even if images above are
			// added or removed; with the current list, .SLN gets 62.
			iconDict[".SLN"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.Solution", _assembly));

			iconDict[".CSPROJ"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.CSharpProject", _assembly));

			iconDict[".VBPROJ"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.VBProject", _assembly));

			iconDict[".CS"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.CSharpClass", _assembly));

			iconDict[".VB"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.VBClass", _assembly));

			iconDict[".ASAX"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.ASAX", _assembly));

			iconDict[".ASCX"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.ASCX", _assembly));

			iconDict[".ASMX"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.ASMX", _assembly));

			iconDict[".ASPX"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.ASPX", _assembly));

			// This is the fallback key that GetFileImageIndex uses for unlisted extensions, so it
			// has to be written here.
			iconDict["UnknownFile"] = imageListCache.Images.Count;
			imageListCache.Images.Add(_resourceService.GetBitmap("Icon.16.SolutionExplorer.UnknownFile", _assembly));

		}
		/// <summary>
		/// Unloads the service.
		/// </summary>
		public override void UnloadService()
		{
			// Disposes each bitmap and then the list, and clears the static field so the next
			// Images read builds a fresh list.
			if (imageListCache != null)
			{
				for (int i = 0; i < imageListCache.Images.Count; i++)
				{
					Image im = imageListCache.Images[i];
					im.Dispose();
					im = null;
				}

				imageListCache.Dispose();
				imageListCache = null;
			}

			// Cleared so that LoadCache resolves the service again on the next build.
			_resourceService = null;
		}

		public void Dispose()
		{
			// Routes to Dispose2 with disposing set to true, which disposes the shared list for
			// every user of Images, because the field is static.
			Dispose2(true);
		}

		protected void Dispose2(bool disposing)
		{
			if (disposing)
			{
				_resourceService = null;
				if (imageListCache != null)
				{
					imageListCache.Dispose();
				}
				// Sits inside the disposing branch, but Dispose always passes true, so it runs on
				// every Dispose call.
				GC.SuppressFinalize(this);
			}
		}

	}
}
