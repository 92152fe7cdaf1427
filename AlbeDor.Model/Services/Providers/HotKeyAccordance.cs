/*
 * Pairs a hot-key string with the command it triggers, a description and a visibility. All four
 * values are fixed at construction; visibility defaults to Visible.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.Model.Services.Providers
{
    public class HotKeyAccordance
    {
        public HotKeyAccordance(string hotKey, ICommand command, string description, Visibility visibility = Visibility.Visible)
        {
            // A null or empty key, or a null command, throws ArgumentException. The description is
            // not checked and may be null.
            if (string.IsNullOrEmpty(hotKey) || command == null) throw new ArgumentException("hotKeys is null or empty");

            HotKey = hotKey;
            Command = command;
            Description = description;
            Visibility = visibility;
        }

        public string HotKey { get; }

        public string Description { get; }

        public ICommand Command { get; }

        public Visibility Visibility { get; }
    }
}
