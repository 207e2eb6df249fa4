/*
 * Wraps a loaded assembly's metadata as a browsable resource node. A node is built from either a
 * StampRecord or a ByteSource, and it gets its MetadataReader later through SetArchive.
 * GetChildren, Find(int) and LoadEntries all read through that reader. Child types and attribute
 * lists are built lazily on first request and kept in fields, so later calls return the same
 * cached data.
 */
using System.Collections;
using System.IO;

namespace Catalog {
internal class TreeNode:IResource
{
   private StampRecord record;
   private ByteSource source;
   private MetadataReader archive;
   protected string cachedName;
   protected LoadedAssembly parent;
   protected IMetaType[] childNodes;
   private Hashtable attributeCache;
   /// <summary>
   /// Only this constructor sets record, which Name reads.
   /// </summary>
   public TreeNode(LoadedAssembly a,StampRecord b){
      this.parent=a;
      this.record=b;
   }
   /// <summary>
   /// Leaves record null; the ByteSource set here is what Content returns.
   /// </summary>
   protected TreeNode(LoadedAssembly a,ByteSource b){
      this.parent=a;
      this.source=b;
   }
   [System.Runtime.CompilerServices.SpecialName]
   public virtual string Name(){
      // The name is read through the parent's archive, not this node's own, and is kept in
      // cachedName after the first call.
      if(this.cachedName==null){
        this.cachedName=this.parent.GetArchive().ReadStringAt(this.record.Length);
      }
      return this.cachedName;
   }
   public IMetaType[] GetChildren(){
      if(this.childNodes==null){
         // Without an archive the node caches an empty array and reports no children.
         if(this.GetArchive()==null){
            return this.childNodes=new IMetaType[0];
         }
         var a = this.GetArchive().TildeStream().GetTypeDefinitions();
         int b=a.Length;
         this.childNodes=new IMetaType[b];
         for(int c=0;c<b;c++){
            // Each child gets a token built from table 2 and row c; Find(int) maps table-2 tokens
            // back into this same array.
            int d=this.GetArchive().MakeToken(2,c);
            try{
               // If a ReflectedType can't be built, the exception is dropped and slot c stays
               // null, so callers must allow null entries.
               this.childNodes[c]=new ReflectedType(this,a[c],d);
            }
            catch{
            }
         }
      }
      return this.childNodes;
   }
   public IMetaType Find(string a){
      return this.Location().FindEntry(a);
   }
   [System.Runtime.CompilerServices.SpecialName]
   public IRecordProvider Location(){
      return this.parent;
   }
   [System.Runtime.CompilerServices.SpecialName]
   public Stream Content(){
      // Returns the stored ByteSource object itself, after passing it with the value 0L to
      // ValueHolder55.
      ValueHolder55.Invoke(this.GetAltDefinition(),0L);
      return this.GetAltDefinition();
   }
   [System.Runtime.CompilerServices.SpecialName]
   public virtual bool IsLoaded(){
      return false;
   }
   public IMetaType Find(int a){
      // Returns null for this one fixed token, and whenever no archive has been set.
      if(a==0x02000001||this.GetArchive()==null){
         return null;
      }
      // Picks a resolver by the token's table: tables 1 and 27 go to the reader, and table 2
      // indexes the cached children.
      switch(this.GetArchive().GetTableId(a)){
         case 1:
          return this.GetArchive().ResolveTypeDefOrRef(a);
         case 2:
          return this.GetChildren()[this.GetArchive().GetRowIndex(a)];
         case 27:
          return this.GetArchive().ResolveTypeSpec(a);
         default:
          return null;
      }
   }
   [System.Runtime.CompilerServices.SpecialName]
   internal MetadataReader GetArchive(){
      return this.archive;
   }
   [System.Runtime.CompilerServices.SpecialName]
   internal void SetArchive(MetadataReader a){
      this.archive=a;
   }
   [System.Runtime.CompilerServices.SpecialName]
   internal LoadedAssembly GetParentNode(){
      return this.parent;
   }
   [System.Runtime.CompilerServices.SpecialName]
   internal ByteSource GetAltDefinition(){
      return this.source;
   }
   /// <summary>
   /// Collects custom attributes for owner a, cached per a, while b selects rows of the reader's
   /// custom attribute table. Unlike GetChildren, this reads this.archive without a null check, so
   /// SetArchive must run first.
   /// </summary>
   public CustomAttribute[] LoadEntries(object a,int b){
      if(this.attributeCache==null){
         this.attributeCache=ValueHolder45.Create();
      }
      ArrayList c;
      if(!SharedHolder15.Invoke(this.attributeCache,a)){
         Hashtable d=this.archive.TildeStream().GetCustomAttributeTable();
         CustomAttribute[] e;
         if(SharedHolder15.Invoke(d,b)){
            ArrayList f=InstanceHolder39.Invoke(d,b) as ArrayList;
            if(f!=null){
               int g=SharedHolder33.Invoke(f);
               for(int h=0;h<g;h++){
                  ColorRecord i=(ColorRecord)ValueHolder47.Invoke(f,h);
                  try{
                     if(!SharedHolder15.Invoke(this.attributeCache,a)){
                        c=SingletonHolder22.Create();
                        InstanceHolder31.Invoke(this.attributeCache,a,c);
                     }
                     c=(ArrayList)InstanceHolder39.Invoke(this.attributeCache,a);
                     int y=this.archive.GetTableId(i.Green);
                     CustomAttribute j=null;
                     // When the member's type can't be resolved, the attribute is built from the
                     // parent of the member token and is given no i.Extra.
                     IMetaType k=this.archive.ResolveMemberRefType(i.Green);
                      if(k == null) {
                        j=new CustomAttribute(
                            this.archive.ResolveMemberToken(i.Green)
                            .Parent(),
                        a,null,false);
                      }
                      else {
                        j = new CustomAttribute(k,a,null,false,i.Extra);
                      }
                        int ac=SharedHolder18.Invoke(c,j);
                  }catch{
                     throw;
                  }
               }
            }
         }
         // Attributes that the reader reports directly for a are appended after those taken from
         // the table.
         e=this.archive.GetCustomAttributes(a);
         if(e.Length!=0){
            if(!SharedHolder15.Invoke(this.attributeCache,a)){
               c=SingletonHolder22.Create();
               InstanceHolder31.Invoke(this.attributeCache,a,c);
            }
            c=(ArrayList)InstanceHolder39.Invoke(this.attributeCache,a);
            BeaconHolder.Invoke(c,e);
         }
      }
      if(SharedHolder15.Invoke(this.attributeCache,a)){
         // A key cached with a null list yields an empty array.
         if(InstanceHolder39.Invoke(this.attributeCache,a)==null){
            return new CustomAttribute[0];
         }
         c=(ArrayList)InstanceHolder39.Invoke(this.attributeCache,a);
         CustomAttribute[] l=new CustomAttribute[SharedHolder33.Invoke(c)];
         ValueHolder71.Invoke(c,l,0);
         return l;
      }
      // Nothing was found for a, so null is stored under that key.
      InstanceHolder31.Invoke(this.attributeCache,a,null);
      return new CustomAttribute[0];
   }
}
}
