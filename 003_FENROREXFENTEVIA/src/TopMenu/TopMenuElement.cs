/*
 * Holds the bindable state of one top-menu entry and relays calls from a model to listeners. The
 * setters for IsActive, IsBlocksMenu, Key, MainBrush, TextBrush and Visibility raise
 * PropertyChanged only when the new value differs. Activate and Deactivate raise plain events, and
 * NotifyModelChecked and NotifyModelUnchecked push a Unit to OnShow and OnHide subscribers.
 * Dispose ends both subjects, so Notify calls made after it throw ObjectDisposedException.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using FENROREX.FENTEVIA.Model.TopMenuInterfaces;
using FENROREX.Toolkit.Wpf;

namespace FENROREX.FENTEVIA.TopMenu
{
    public sealed class TopMenuElement : INotifyPropertyChanged, IView, ITopMenuElement, IDisposable
    {
        /// <summary>
        /// The subjects are exposed only as IObservable, so subscribers cannot emit. Only the
        /// Notify methods push values, and late subscribers miss earlier ones.
        /// </summary>
        private readonly Subject<Unit> _onHideSubject = new Subject<Unit>();
        private readonly Subject<Unit> _onShowSubject = new Subject<Unit>();

        private bool _isActive;

        private bool _isBlocksMenu;

        private string _key;

        private Brush _mainBrush;

        private Brush _textBrush;

        private Visibility _visibility;

        public event System.EventHandler ActivatedFromModel;

        public event System.EventHandler DeactivatedFromModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Skipping equal values stops bindings from getting change notices for repeated
                // identical assignments.
                if (value == _isActive)
                    return;
                _isActive = value;
                OnPropertyChanged();
            }
        }

        public bool IsBlocksMenu
        {
            get { return _isBlocksMenu; }
            set
            {
                if (value == _isBlocksMenu)
                    return;
                _isBlocksMenu = value;
                OnPropertyChanged();
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                if (value == _key)
                    return;
                _key = value;
                OnPropertyChanged();
            }
        }

        public Brush MainBrush
        {
            get { return _mainBrush; }
            set
            {
                // The static Equals handles null on either side, so clearing a brush or setting
                // the first one does not throw.
                if (Equals(value, _mainBrush))
                    return;
                _mainBrush = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Order and this key are plain auto-properties with no change notification, so bound views
        /// do not see later changes.
        /// </summary>
        public string ModalPageUriKey { get; set; }

        public IObservable<Unit> OnHide
        {
            get { return _onHideSubject; }
        }

        public IObservable<Unit> OnShow
        {
            get { return _onShowSubject; }
        }

        public int Order { get; set; }

        public Brush TextBrush
        {
            get { return _textBrush; }
            set
            {
                if (Equals(value, _textBrush))
                    return;
                _textBrush = value;
                OnPropertyChanged();
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (value == _visibility)
                    return;
                _visibility = value;
                OnPropertyChanged();
            }
        }

        public void Activate()
        {
            // The event arguments are null rather than EventArgs.Empty, so handlers must not
            // dereference them.
            ActivatedFromModel?.Invoke(this, null);
        }

        public void Deactivate()
        {
            // IsBlocksMenu is cleared before the event, so handlers already see the element as not
            // blocking.
            IsBlocksMenu = false;

            DeactivatedFromModel?.Invoke(this, null);
        }

        public void NotifyModelChecked()
        {
            _onShowSubject.OnNext(Unit.Default);
        }

        public void NotifyModelUnchecked()
        {
            _onHideSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name; for example, the Key setter
        /// raises PropertyChanged with "Key".
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Disposing a Subject does not send OnCompleted to current subscribers.
            _onHideSubject.Dispose();
            _onShowSubject.Dispose();
        }
    }
}
