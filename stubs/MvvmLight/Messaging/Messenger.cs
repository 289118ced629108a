// Stand-in for MVVM Light's GalaSoft.MvvmLight.Messaging (IMessenger, Messenger.Default), done by CommunityToolkit.Mvvm's
// WeakReferenceMessenger: recipients are held weakly, and each handler lives as long as its recipient.
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Sends messages to the recipients registered for their type.
    /// </summary>
    public interface IMessenger
    {
        /// <summary>
        /// Registers the recipient's action for messages of type TMessage.
        /// </summary>
        void Register<TMessage>(object recipient, Action<TMessage> action, bool keepTargetAlive = false)
            where TMessage : class;

        /// <summary>
        /// Sends the message to every recipient registered for type TMessage.
        /// </summary>
        void Send<TMessage>(TMessage message)
            where TMessage : class;
    }

    /// <summary>
    /// The application's messenger.
    /// </summary>
    public class Messenger : IMessenger
    {
        private static readonly Messenger DefaultMessenger = new Messenger(WeakReferenceMessenger.Default);

        private readonly CommunityToolkit.Mvvm.Messaging.IMessenger messenger;

        private Messenger(CommunityToolkit.Mvvm.Messaging.IMessenger messenger)
        {
            this.messenger = messenger;
        }

        /// <summary>
        /// Gets the messenger shared by the whole application.
        /// </summary>
        public static IMessenger Default
        {
            get { return DefaultMessenger; }
        }

        /// <inheritdoc/>
        /// <remarks>keepTargetAlive changes nothing here: the action is kept as long as the recipient lives.</remarks>
        public void Register<TMessage>(object recipient, Action<TMessage> action, bool keepTargetAlive = false)
            where TMessage : class
        {
            this.messenger.Register<object, TMessage>(recipient, (r, message) => action(message));
        }

        /// <inheritdoc/>
        public void Send<TMessage>(TMessage message)
            where TMessage : class
        {
            this.messenger.Send(message);
        }
    }
}
