#region Using Directives

using System;
using System.Diagnostics;
using System.Text;

#endregion

namespace ErrorReporting
{
    /// <summary>
    /// A helper class to simplify reading the output of a
    /// <see cref="System.Diagnostics.Process"/>.
    /// </summary>
    internal sealed class ProcessOutputReader
    {
        #region Fields

        private readonly Process process;

        private bool started;
        private volatile bool disposed;

        private readonly StringBuilder stdOutputBuffer;
        private MessageRaisedHandler outputCallback;
        private bool outputHandlerRegistered;

        /// <summary>
        /// The StringBuilder used to buffer the error output of the 
        /// process.
        /// </summary>
        private readonly StringBuilder errOutputBuffer;
        private MessageRaisedHandler errorCallback;
        private bool errorHandlerRegistered;

        #endregion

        #region CTOR

        /// <summary>
        /// The public constructor chains to the internal one first, so the fields are set before
        /// the argument checks run; the checks then reject a null, exited, unstarted or disposed
        /// process.
        /// </summary>
        public ProcessOutputReader(Process process)
            : this(process, new StringBuilder(), new StringBuilder())
        {
            if (process == null)
            {
                throw new ArgumentNullException("process");
            }

            try
            {
                // HasExited throws InvalidOperationException when no process is associated, which
                // is turned into an ArgumentException below.
                if (process.HasExited)
                {
                    throw new ArgumentException("The process has exited");
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new ArgumentException(
                    "The process has not been started or has been disposed of ", ex);
            }
        }

        private readonly object syncRoot = new object();

        /// <summary>
        /// Internal constructor that takes the buffers from outside and does no validation.
        /// </summary>
        internal ProcessOutputReader(
            Process process, StringBuilder stdOutputBuffer, StringBuilder errOutputBuffer)
        {
            this.process = process;

            this.stdOutputBuffer = stdOutputBuffer;
            this.outputHandlerRegistered = false;

            this.errOutputBuffer = errOutputBuffer;
            this.errorHandlerRegistered = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a callback to use when a complete message is received from
        /// the process' standard output stream.
        /// </summary>
        public void AddOutputHandler(MessageRaisedHandler handler)
        {
            // Callbacks are combined into one delegate; the process event is subscribed only once
            // per stream, so adding more handlers does not duplicate messages.
            this.outputCallback += handler;

            if (!this.outputHandlerRegistered)
            {
                this.SubscribeOutput(
                    new DataReceivedEventHandler(this.OnOutputDataReceived));
                this.outputHandlerRegistered = true;
            }
        }

        /// <summary>
        /// Adds a callback to use when a complete message is received from
        /// the process' standard error stream.
        /// </summary>
        public void AddErrorHandler(MessageRaisedHandler handler)
        {
            this.errorCallback += handler;

            if (!this.errorHandlerRegistered)
            {
                this.SubscribeError(
                    new DataReceivedEventHandler(this.OnErrorDataReceived));
                this.errorHandlerRegistered = true;
            }
        }

        /// <summary>
        /// Registers the standard output data received event handler.
        /// </summary>
        public void SubscribeOutput(
            DataReceivedEventHandler eventHandler)
        {
            this.process.OutputDataReceived += eventHandler;
        }

        /// <summary>
        /// Registers the standard error data received event handler.
        /// </summary>
        public void SubscribeError(
            DataReceivedEventHandler eventHandler)
        {
            this.process.ErrorDataReceived += eventHandler;
        }

        /// <summary>
        /// Begins the asynchronous read of the output stream.
        /// </summary>
        public void BeginOutputRead()
        {
            this.process.BeginOutputReadLine();
        }

        /// <summary>
        /// Begins the asynchronous read of the error stream.
        /// </summary>
        public void BeginErrorRead()
        {
            this.process.BeginErrorReadLine();
        }

        /// <summary>
        /// Marks the reader as started.
        /// </summary>
        public void Start()
        {
            lock (this.syncRoot)
            {
                this.started = true;
            }
        }

        /// <summary>
        /// Stops the process.
        /// </summary>
        public void CloseProcess()
        {
            if (this.process != null)
            {
                this.process.Kill();
            }
        }

        /// <summary>
        /// Kills the process, waits briefly, then disposes it. Calling it again does nothing.
        /// </summary>
        public void Dispose()
        {
            this.DisposeCore(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checked outside and again inside the lock so concurrent callers dispose only once.
        /// Errors from Kill or WaitForExit, for example when the process already exited, are
        /// swallowed; Dispose still runs in finally.
        /// </summary>
        protected void DisposeCore(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            lock (this.syncRoot)
            {
                if (this.disposed)
                {
                    return;
                }

                if (disposing)
                {
                    try
                    {
                        this.CloseProcess();
                        if (this.process != null)
                        {
                            // Waits at most 500 ms for the killed process to exit before disposing
                            // it.
                            this.process.WaitForExit(500);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (this.process != null)
                        {
                            this.process.Dispose();
                        }
                    }
                }

                this.disposed = true;
                this.started = false;
            }
        }

        private void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            this.HandleData(this.stdOutputBuffer, this.outputCallback, sender, e);
        }

        private void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            this.HandleData(this.errOutputBuffer, this.errorCallback, sender, e);
        }

        private void HandleData(
            StringBuilder buffer,
            MessageRaisedHandler callback,
            object sender,
            DataReceivedEventArgs parameters)
        {
            string line = parameters.Data;

            // A null line marks the end of the stream and is ignored, so a message still in the
            // buffer is never delivered.
            if (line == null)
            {
                return;
            }
            string message;

            if (this.TryCompleteMessage(buffer, line, out message))
            {
                // Runs on the process reader thread; the callback is read when the event fires, so
                // handlers added later are included.
                callback(sender, message);
            }
        }

        /// <summary>
        /// Collects lines until one ends with a null character, which
        /// completes the message. An empty line discards the collected text.
        /// </summary>
        private bool TryCompleteMessage(StringBuilder buffer, string line, out string message)
        {
            // Example: lines "a", "b", "c\0" produce "a" + newline + "b" + newline + "c". Lines
            // before the terminator keep their newlines; the terminator itself is cut off.
            message = null;
            int length = line.Length;
            if (length == 0)
            {
                buffer.Clear();
                return false;
            }

            if (line[length - 1] != '\0')
            {
                buffer.AppendLine(line);
                return false;
            }

            buffer.Append(line);
            // Removes the trailing '\0' so it is not part of the message.
            buffer.Length = buffer.Length - 1;
            message = buffer.ToString();
            // Reset so the next message starts empty.
            buffer.Length = 0;
            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the exit code of the process, or a note on why there is none.
        /// </summary>
        public string ExitMessage
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.HasExited)
                    {
                        // A disposed reader counts as exited but gives no exit code, because the
                        // process object can no longer be queried.
                        return this.disposed ? "Process has been disposed" : this.process.ExitCode.ToString();
                    }

                    return "Process has not exited";
                }
            }
        }

        /// <summary>
        /// Returns whether the process has exited.
        /// </summary>
        public bool HasExited
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.disposed || this.process.HasExited;
                }
            }
        }

        /// <summary>
        /// Returns whether the reader was started and the process is still running.
        /// </summary>
        public bool ExitEventFired
        {
            get
            {
                lock (this.syncRoot)
                {
                    // HasExited takes the same lock again, which is allowed because Monitor locks
                    // are re-entrant on the same thread.
                    return !this.HasExited && this.started;
                }
            }
        }

        /// <summary>
        /// Returns the id of the process, or -1 if it is not available.
        /// </summary>
        public int ProcessId
        {
            get
            {
                // Id throws when the process was never started or has been disposed; -1 is
                // returned in those cases.
                try
                {
                    return this.process.Id;
                }
                catch
                {
                    return -1;
                }
            }
        }

        #endregion
    }
}
