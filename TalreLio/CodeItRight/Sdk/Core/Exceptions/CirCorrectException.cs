/*
 * Exception type offering only the default and message constructors; being sealed, it cannot be
 * subclassed.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Exceptions {
  public sealed class CirCorrectException : Exception {
    #region CirCorrectException()
    public CirCorrectException() : base() { }
    public CirCorrectException(string message) : base(message) { }
    #endregion
  }
}
