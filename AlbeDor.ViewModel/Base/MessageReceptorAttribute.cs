using System;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// Marks a method as the receiver of one kind of message; the message type names the kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MessageReceptorAttribute : Attribute
    {
        public MessageReceptorAttribute(Type messageType)
        {
            MessageType = messageType;
        }

        public Type MessageType { get; }
    }
}
