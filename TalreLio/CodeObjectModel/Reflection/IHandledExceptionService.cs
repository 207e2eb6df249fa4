/*
 * Declares handler and logging entry points, each taking either an Exception or a plain message,
 * plus a settable ThrowExceptionOut flag.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IHandledExceptionService
  {
    bool ThrowExceptionOut { get; set; }

    void HandledExceptionHandler(Exception ex);
    void HandledExceptionHandler(string message);

    void LogExceptionHandler(Exception ex);
    void LogExceptionHandler(string message);

    void LogHandler(string message);
    void LogHandler(string message, string fileName);
  }
}
