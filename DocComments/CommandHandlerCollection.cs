using System.Collections.Generic;

namespace DocComments
{
    /// <summary>
    /// The package's command handlers by command id (CommentRuleService).
    /// </summary>
    internal class CommandHandlerCollection
    {
        private readonly Dictionary<uint, CommandHandler> handlers = new Dictionary<uint, CommandHandler>();

        public CommandHandler this[uint commandId]
        {
            get { return handlers[commandId]; }
        }

        public void Add(CommandHandler handler)
        {
            handlers[handler.CommandId] = handler;
        }

        public bool Contains(uint commandId)
        {
            return handlers.ContainsKey(commandId);
        }

        public void Clear()
        {
            handlers.Clear();
        }

        public int GetCount()
        {
            return handlers.Count;
        }
    }
}
