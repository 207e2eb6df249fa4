using System;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Services
{
	/// <summary>
	/// Plugin factory collection.
	/// </summary>
	public sealed class PluginFactoryCollection
	{
		/// <summary>
		/// Grow factor for the list.
		/// </summary>
		private const int GrowFactor = 1;

		/// <summary>
		/// List of constructors for the plugins.
		/// </summary>
		private ConstructorInfo[] mvarPluginTypeConstructor;

		/// <summary>
		/// Number of elements.
		/// </summary>
		private int mvarPluginTypeConstructorCnt;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PluginFactoryCollection()
		{
			// do nothing.
		}

		/// <summary>
		/// Add one item.
		/// </summary>
		public void Add(ConstructorInfo value)
		{
			// An empty collection always allocates a fresh array, so the first Add works even
			// after Clear has set the array to null.
			if(mvarPluginTypeConstructorCnt == 0)
			{
				mvarPluginTypeConstructor = new ConstructorInfo[PluginFactoryCollection.GrowFactor];
			}
			else
			{
				if(mvarPluginTypeConstructorCnt == mvarPluginTypeConstructor.Length)
				{
					// Capacity grows by one slot per Add once full, so every Add past the first
					// copies the whole array.
					GrowList();
				}
			}
			mvarPluginTypeConstructor[mvarPluginTypeConstructorCnt] = value;
			mvarPluginTypeConstructorCnt++;
		}

		/// <summary>
		/// Number of items.
		/// </summary>
		public int Count
		{
			get
			{
				return mvarPluginTypeConstructorCnt;
			}
		}

		/// <summary>
		/// Index based plugin reference.
		/// </summary>
		public ConstructorInfo this[int index]
		{
			get
			{
				return mvarPluginTypeConstructor[index];
			}
		}


		/// <summary>
		/// Get plugin.
		/// </summary>
		public IPluginAnalyzer GetPlugin(int index)
		{
			ConstructorInfo ci = mvarPluginTypeConstructor[index];
			// The constructor must take no parameters; a built object that does not implement
			// IPluginAnalyzer comes back as null.
			return ci.Invoke(new object[] {}) as IPluginAnalyzer;
		}

		/// <summary>
		/// Clear all items.
		/// </summary>
		public void Clear()
		{
			// Count goes back to zero with the array already null, which makes the next Add take
			// the allocation branch.
			ClearArray();
			mvarPluginTypeConstructorCnt = 0;
		}

		/// <summary>
		/// Grow the list.
		/// </summary>
		private void GrowList()
		{
			// One slot larger than before, e.g. a full array of 3 becomes 4 and the three entries
			// are copied over.
			ConstructorInfo[] tempArray = new ConstructorInfo[mvarPluginTypeConstructor.Length+1];
			Array.Copy(mvarPluginTypeConstructor, 0, tempArray, 0, mvarPluginTypeConstructor.Length);
			// Runs only after the copy, because it nulls every slot of the old array and then
			// drops the array itself.
			ClearArray();
			mvarPluginTypeConstructor = tempArray;
		}

		/// <summary>
		/// Cleans up array.
		/// </summary>
		private void ClearArray()
		{
			if(mvarPluginTypeConstructor != null)
			{
				int length = mvarPluginTypeConstructor.Length;
				if (length > 0) 
				{
					for(int i = 0; i < length; i++)
						mvarPluginTypeConstructor[i] = null;
				}
				mvarPluginTypeConstructor = null;
			}
		}
	}
}
