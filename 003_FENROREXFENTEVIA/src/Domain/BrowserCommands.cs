/*
 * Exposes a command that takes a resource key, looks up the application resource stored under that
 * key and, when that resource is a string, starts a process with it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using FantasyNet;
using FENROREX.Toolkit.Rx;

namespace FENROREX.FENTEVIA.Domain
{
    public static class BrowserCommands
    {
        private static void ExecuteOpenUrl(string urlKey)
        {
            var rawUrl = Application.Current.Resources[urlKey] as string;
            rawUrl.AsOption().Match(u => Process.Start(u));
        }

        public static ICommand OpenUrl { get; } = ReactiveCommand.Create<string>(ExecuteOpenUrl);
    }
}
