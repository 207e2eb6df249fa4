/*
 * Builds a binary-serializable description of a property-like member, either from a reflection
 * PropertyInfo or from an IRecordSet. Both sources yield a dotted full name, a TypeName,
 * FeatureFlags bits taken from an accessor, and a list of parameter snapshots; the record source
 * can also add one attribute entry built from its fields. Each non-default constructor first
 * chains to the default one, so the lists are never null and the name is empty before filling.
 * WriteTo then emits everything in one fixed order.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;
namespace Catalog {
	sealed internal class MemberDescriptor : IBinaryWritable  {
		private            
			string name;
		private            
			FeatureFlags flags;
		private            
			TypeName typeName;
		private            
			AttributeList parameters;
		private            
			AttributeList attributes;
		/// <summary>
		/// Sets the baseline state the other constructors rely on through this(): empty name,
		/// Option0 flags and empty lists.
		/// </summary>
		public MemberDescriptor( )
		
		{
			name = string.Empty;
			flags = FeatureFlags.Option0;
			parameters = new AttributeList( );
			attributes = new AttributeList( );
		}
		
		public MemberDescriptor
		( 
			PropertyInfo	
			property	
		)
		
			: this( )
		
		{
			if( property != null )
			{
				name = string.Concat( property.DeclaringType.FullName, ".", property.Name );
				// Reflection writes nested types with '+', so "Outer+Inner" plus "Prop" becomes
				// "Outer.Inner.Prop".
				if( name.IndexOf( '+' ) >= 0 )
				{
					name = name.Replace( "+", "." );
				}
				typeName = new TypeName( property.PropertyType );
				MethodInfo accessor = null;
				// The getter is preferred and the setter is the fallback; passing true lets
				// non-public accessors be found, and any exception just leaves the accessor null.
				try
				{
					accessor = property.GetGetMethod( true );
				}
				catch( Exception )
				{
				}
				if( accessor == null )
				{
					try
					{
						accessor = property.GetSetMethod( true );
					}
					catch( Exception )
					{
					}
				}
				if( accessor != null )
				{
					// Option128 and Option8 can combine with at most one bit from the else-if
					// chain; only the first matching access kind counts, and family-or-assembly
					// sets both Option4 and Option8.
					if( accessor.IsStatic )
					{
						flags |= FeatureFlags.Option128;
					}
					if( accessor.IsFamily )
					{
						flags |= FeatureFlags.Option8;
					}
					if( accessor.IsPublic )
					{
						flags |= FeatureFlags.Option16;
					}
					else if( accessor.IsAssembly )
					{
						flags |= FeatureFlags.Option4;
					}
					else if( accessor.IsPrivate )
					{
						flags |= FeatureFlags.Option2;
					}
					else if( accessor.IsFamilyAndAssembly )
					{
						flags |= FeatureFlags.Option16384;
					}
					else if( accessor.IsFamilyOrAssembly )
					{
						flags |= FeatureFlags.Option4;
						flags |= FeatureFlags.Option8;
					}
				}
				else
				{
					// With no accessor, flags become Option2 alone, replacing the Option0
					// baseline.
					flags = FeatureFlags.Option2;
				}
				ParameterInfo[] indexParameters = null;
				try
				{
					indexParameters = property.GetIndexParameters( );
				}
				catch( Exception )
				{
				}
				if( indexParameters != null && indexParameters.Length != 0 )
				{
					// Index parameters become snapshots in declaration order, so an ordinary
					// property adds none.
					for( int count = indexParameters.Length, i = 0; i < count; i++ )
					{
						ParameterInfo parameter = indexParameters[ i ];
						parameters.Add( new ParameterSnapshot( parameter ) );
					}
				}
			}
		}
		
		public MemberDescriptor
		( IRecordSet	
		record ) : this( )
		
		{
			if( record != null )
			{
				name = string.Concat( record.Parent( ).FullName( ), ".", record.Label( ) );
				if( name.IndexOf( '+' ) >= 0 )
				{
					name = name.Replace( "+", "." );
				}
				typeName = new TypeName( record.Header( ) );
				// The accessor is Previous when present, otherwise Next.
				IMetaGenericType accessor = record.Previous( ) == null ? record.Next( ) : record.Previous( );
				if( accessor != null )
				{
					if( accessor.IsPrivate( ) )
					{
						flags |= FeatureFlags.Option128;
					}
					if( accessor.IsAbstract( ) )
					{
						flags |= FeatureFlags.Option8;
					}
					if( accessor.IsHidden( ) )
					{
						flags |= FeatureFlags.Option16;
					}
					else if( accessor.IsSealed( ) )
					{
						flags |= FeatureFlags.Option4;
					}
					else if( accessor.IsReadOnly( ) )
					{
						flags |= FeatureFlags.Option2;
					}
					else if( accessor.IsPublic( ) )
					{
						flags |= FeatureFlags.Option16384;
					}
					else if( accessor.IsStatic( ) )
					{
						flags |= FeatureFlags.Option4;
						flags |= FeatureFlags.Option8;
					}
				}
				else
				{
					flags = FeatureFlags.Option2;
				}
				object[] fields = null;
				IMetaProperty[] items;
				int	count;
				// Any failure in GetFields leaves fields null; the fields are then added as a
				// single EntryCollection only when the array is non-empty.
				try
				{
					object[] result = record.GetFields( );
					fields = result;
				}
				catch( Exception )
				{
				}
				if( fields != null && fields.Length != 0 )
				{
					attributes.Add( new EntryCollection( fields ) );
				}
				items = record.GetItems( );
				{
					count = items.Length;
					for( int i = 0; i < count; i++ )
					{
						parameters.Add( new ParameterSnapshot( items[ i ] ) );
					}
				}
			}
		}
		
		public bool IsStatic
		( )
		
		{
			return	
				( flags & FeatureFlags.Option128 ) == FeatureFlags.Option128;
			
		}
		
		/// <summary>
		/// True when Option8 is set, which the reflection constructor does for family and
		/// family-or-assembly accessors.
		/// </summary>
		public bool IsWritable
		( )
		
		{
			return	
				( flags & FeatureFlags.Option8 ) == FeatureFlags.Option8;
			
		}
		
		/// <summary>
		/// Writes name, flags, attribute count and items, type name, then parameter count and
		/// items; a reader must follow the same order, and a null writer writes nothing.
		/// </summary>
		public void WriteTo
		( 
			BinaryWriter	
			writer	
		)
		
		{
			if( writer != null )
			{
				writer.Write( name );
				// Casting through int to uint keeps the flag bit pattern unchanged.
				writer.Write( ( uint )( int )flags );
				var	attributeCount	= attributes.Count( );
				writer.Write( ( uint	)	attributeCount );
				for( int i = 0;
						i < attributeCount;
						i++ )
				{
					attributes.GetItem( i ).WriteTo( writer );
				}
				if( typeName != null )
				{
					typeName.WriteTo( writer );
				}
				else
				{
					// An empty TypeName is written when none was set, so the layout keeps the same
					// fields.
					new TypeName( ).WriteTo( writer );
				}
				var	parameterCount	= parameters.Count( );
				writer.Write( ( uint	)	parameterCount );
				for( int i = 0;
						i < parameterCount;
						i++ )
				{
					parameters.GetItem( i ).WriteTo( writer );
				}
			}
		}
	}
}
