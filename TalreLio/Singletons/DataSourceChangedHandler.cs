/*
 * Declares a callback type that receives a new data source collection.
 */
using System.Collections;

namespace Singletons
{
    /// <summary>
    /// Internal, so only this assembly can use it.
    /// </summary>
    internal delegate void DataSourceChangedHandler(ICollection newDataSource);
}
