/*
 * A command that reports whether it is enabled and has an EnabledChanged event.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IGuiCommand : ICommand
    {
		bool IsEnabled { get; }

		event EventHandler EnabledChanged;
    }
}
