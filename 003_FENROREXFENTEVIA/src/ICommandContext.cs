/*
 * Commands a view can bind to for back and home navigation, for opening pages or URLs with or
 * without a parameter, for showing and hiding modal pages, and for closing the app.
 */
using System.Windows;
using System.Windows.Input;

namespace FENROREX.FENTEVIA
{
    public interface ICommandContext
    {
        ICommand Back { get; }
        ICommand CloseApp { get; }
        ICommand HideModalPage { get; }
        ICommand Home { get; }
        ICommand OpenPage { get; }
        ICommand OpenUrl { get; }
        ICommand ShowModalPage { get; }
        ICommand ShowModalPageWithParameter { get; }
        ICommand OpenPageWithParameter { get; }
    }
}
