using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents method refactoring parameters.
	/// </summary>
	public sealed class RefactorParameter
	{
		/// <summary>
		/// Stores the parameter object.
		/// </summary>
		private IParameter _par;
		/// <summary>
		/// The original index.
		/// </summary>
		private int _index;
		/// <summary>
		/// The modifier (out, ref, params, optional)
		/// </summary>
		private string _modifier = string.Empty;
		/// <summary>
		/// The return type string.
		/// </summary>
		private string _rType = string.Empty;
		/// <summary>
		/// The parameter name.
		/// </summary>
		private string _name = string.Empty;
		/// <summary>
		/// true if the parameter will be removed and false otherwise.
		/// </summary>
		private bool _removedParam;

		/// <summary>
		/// Initializes a new instance of the <see cref="RefactorParameter"/> class.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <param name="index">The original index of the parameter.</param>
		public RefactorParameter(IParameter parameter, int index)
		{
			_par = parameter;
			_index = index;
			// A null parameter leaves the modifier, type and name as empty strings while the index
			// is still kept.
			if (parameter != null)
			{
				#region Set the prefix
				// Only one modifier is recorded; if several flags are set, the first match in the
				// order Optional, Out, Params, Ref wins.
				if (parameter.IsOptional)
				{
					_modifier = "Optional";
				}
				else if (parameter.IsOut)
				{
					_modifier = "Out";
				}
				else if (parameter.IsParams)
				{
					_modifier = "Params";
				}
				else if (parameter.IsRef)
				{
					_modifier = "Ref";
				}
				#endregion
				// Throws if ReturnType is null, since it is dereferenced without a check.
				_rType = parameter.ReturnType.FullyQualifiedName;
				_name = parameter.Name;
			}
		}

		#region Properties
		/// <summary>
		/// Returns the modifier ("Out", "Ref", "Params" or "Optional").
		/// </summary>
		public string Modifier
		{
			get
			{
				return _modifier;
			}
		}
		
		/// <summary>
		/// Returns the parameter type.
		/// </summary>
		public string Type
		{
			get
			{
				return _rType;
			}
		}
		
		/// <summary>
		/// Returns the parameter name.
		/// </summary>
		public string ParameterName
		{
			get
			{
				return _name;
			}
		}
		
		/// <summary>
		/// Gets the interface AST object.
		/// </summary>
		public IParameter Parameter
		{
			get
			{
				return _par;
			}
		}

		/// <summary>
		/// Returns the original index of the refactored parameter.
		/// </summary>
		public int OriginalIndex
		{
			get
			{
				return _index;
			}
		}
		#endregion
		
		/// <summary>
		///	Returns "true" if the parameter it's removed.
		///	</summary>
		///	<returns>"true" if the parameter it's removed.</returns>
		public bool IsRemoved()
		{
			return _removedParam;
		}
		
		/// <summary>
		///	Indicates whether the parameter it's removed or not.
		///	</summary>
		///	<param name="markRemoved">"true" to indicates that the parameter it's removed.</param>
		public void SetRemovedStatus(bool markRemoved)
		{
			_removedParam = markRemoved;
		}
	}
}
