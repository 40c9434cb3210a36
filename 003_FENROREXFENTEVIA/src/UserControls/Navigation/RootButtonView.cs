/*
 * Holds server status flags (online, authenticated, updating) as dependency properties under the
 * fixed view key ServerState. Each setter queues the write on the object's dispatcher and returns
 * at once, so a read right after a set, or from another thread, can still see the old value.
 * OnShow and OnHide are empty sequences that complete without emitting anything.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using FENROREX.FENTEVIA.UserControls.Navigation;
using FENROREX.Toolkit.Wpf;
using System;

namespace FENROREX.FENTEVIA.UserControls.Navigation
{
    public class RootButtonView : DependencyObject, IView, IRootButtonView
    {
                /// <summary>
                /// All three flags default to false until the first queued write runs.
                /// </summary>
                public static readonly DependencyProperty IsOnlineProperty = DependencyProperty.Register(nameof(IsOnline), typeof(bool), typeof(RootButtonView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAuthencatedProperty = DependencyProperty.Register(nameof(IsAuthencated), typeof(bool), typeof(RootButtonView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.Register(nameof(IsUpdating), typeof(bool), typeof(RootButtonView), new PropertyMetadata(false));


        public bool IsUpdating
        {
            get { return (bool) GetValue(IsUpdatingProperty); }
            // Setting from any thread is allowed because the write itself runs on the dispatcher
            // thread.
            set { Dispatcher.BeginInvoke(new Action(() => SetValue(IsUpdatingProperty, value))); }
        }

        public bool IsAuthencated
        {
            get { return (bool) GetValue(IsAuthencatedProperty); }
            set { Dispatcher.BeginInvoke(new Action(() => SetValue(IsAuthencatedProperty, value))); }
        }

        public bool IsOnline
        {
            get { return (bool) GetValue(IsOnlineProperty); }
            set { Dispatcher.BeginInvoke(new Action(() => SetValue(IsOnlineProperty, value))); }
        }

         public string Key => "ServerState";


         /// <summary>
         /// Subscribers get only completion, so nothing runs on show or hide.
         /// </summary>
         public IObservable<Unit> OnShow => Observable.Empty<Unit>();

         public IObservable<Unit> OnHide => Observable.Empty<Unit>();
        





    }
}
