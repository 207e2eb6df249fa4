/*
 * Keeps a last-in, first-out stack of IPPRegion entries in an array that grows by three slots when
 * full. _index always equals _count minus one, so Peek and Pop read the top slot directly, and
 * both throw ArgumentOutOfRangeException when the stack is empty.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class RegionStack
	{
		private const int GrowthStep = 3;

		private IPPRegion[] _array;
		private int _count;
		private int _index = -1;

		public RegionStack() : base()
		{
		}

		public RegionStack(int count) : base()
		{
			_array = new IPPRegion[count];
		}

		public void Push(IPPRegion pm)
		{
			// Whenever the stack is empty, a fresh three-slot array replaces whatever array was
			// held before.
			if (_count == 0)
			{
				_array = new IPPRegion[3];
			}
			else if (_count == _array.Length)
			{
				Grow();
			}
			_array[_count] = pm;
			_count++;
			_index++;
		}

		public int GetCount()
		{
			return _count;
		}

		public IPPRegion Peek()
		{
			if (_count > 0)
			{
				return _array[_index];
			}
			throw new ArgumentOutOfRangeException("index", 0, "Invalid array index.");
		}

		public IPPRegion Pop()
		{
			if (_count <= 0)
			{
				// When the stack is empty, _index is -1, and that value is reported in the
				// exception.
				throw new ArgumentOutOfRangeException("index", _index, "Invalid array index.");
			}
			_count--;
			IPPRegion[] array = _array;
			int num = _index;
			_index = num - 1;
			return array[num];
		}

		public void Clear()
		{
			ReleaseArray();
			_array = new IPPRegion[3];
			_index = -1;
			_count = 0;
		}

		private void Grow()
		{
			// With three items held, the next push copies them into a six-slot array, then nine,
			// and so on.
			IPPRegion[] array = new IPPRegion[_array.Length + 3];
			Array.Copy(_array, 0, array, 0, _count);
			ReleaseArray();
			_array = array;
		}

		private void ReleaseArray()
		{
			// Nulls every slot before dropping the array.
			if (_array != null)
			{
				int num = _array.Length;
				if (num > 0)
				{
					for (int i = 0; i < num; i++)
					{
						_array[i] = null;
					}
				}
				_array = null;
			}
		}
	}
}
