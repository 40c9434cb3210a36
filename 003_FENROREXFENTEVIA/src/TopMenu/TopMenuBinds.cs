/*
 * Exposes the top menu control to the model layer by sending each call to the control's
 * dispatcher; when TopMenu is unset, every call does nothing and lookups yield None.
 */
using System.Windows;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using FENROREX.Toolkit.Wpf;
using System;
using FantasyNet;
using FENROREX.FENTEVIA.TopMenu;
using System.Windows.Threading;

namespace FENROREX.FENTEVIA.TopMenu
{
    public class TopMenuBinds: ITopMenuModel
    {
        public TopMenuUserControl TopMenu { get; set; }


        public IOption<IView> GetViewByKey(string key)
        {
            // The lookup is queued on the UI thread and awaited, so callers on any thread get a
            // result; a missing control, or a result that is not an IOption of IView, falls back
            // to None.
            var op = TopMenu?.Dispatcher.BeginInvoke(new Func<IOption<IView>>(
                ()=> TopMenu?.GetViewByKey(key) ?? Fp.None<IView>()));
            op?.Wait();

            return (op?.Result as IOption<IView>) ?? Fp.None<IView>();
        }

        public void ActivateView(string key)
        {
            // Activation is fire-and-forget: it returns before the toggle is checked.
            TopMenu?.Dispatcher?.BeginInvoke(new Action(()=> TopMenu?.ActivateView(key)));
               
        }

        public void DeactivateView(string key)
        {
            TopMenu?.Dispatcher?.BeginInvoke(new Action(() => TopMenu?.DeactivateView(key)));
        }
    }
}
