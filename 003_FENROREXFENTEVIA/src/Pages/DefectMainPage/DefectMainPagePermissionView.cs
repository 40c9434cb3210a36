/*
 * Holds one availability flag per section of a defect's main page and lets bindings follow them.
 * UpdateViewForDefect asks the features model which data exists for a defect and copies every flag
 * across. The setters are private, so that call is the only way the flags change, and all flags
 * start false until it runs. A flag raises PropertyChanged only when its value actually differs,
 * so switching between similar defects notifies only the sections that change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;

namespace FENROREX.FENTEVIA.Pages.DefectMainPage
{
    public class DefectMainPagePermissionView : INotifyPropertyChanged, IDefectMainPagePermission
    {
        /// <summary>
        /// Source of the per-defect availability that UpdateViewForDefect copies into the flags
        /// below.
        /// </summary>
        private readonly IDefectMainPageFeaturesModel _model;
        private bool _isAnimationAvailable;
        private bool _isCauseAvailable;
        private bool _isDescriptionAvailable;
        private bool _isDetectionAvailable;
        private bool _isEffectAvailable;
        private bool _isFixitAvailable;
        private bool _isImagesAvailable;
        private bool _isPreventionAvailable;
        private bool _isSopAvailable;

        public DefectMainPagePermissionView(IDefectMainPageFeaturesModel model)
        {
            _model = model;
        }

        /// <summary>
        /// All nine flags follow the same pattern: the private setter returns early on an equal
        /// value, so no event fires for a no-op assignment.
        /// </summary>
        public bool IsFixitAvailable
        {
            get => _isFixitAvailable;
            private set
            {
                if (value == _isFixitAvailable)
                {
                    return;
                }

                _isFixitAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsSopAvailable
        {
            get => _isSopAvailable;
            private set
            {
                if (value == _isSopAvailable)
                {
                    return;
                }

                _isSopAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsDescriptionAvailable
        {
            get => _isDescriptionAvailable;
            private set
            {
                if (value == _isDescriptionAvailable)
                {
                    return;
                }

                _isDescriptionAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsDetectionAvailable
        {
            get => _isDetectionAvailable;
            private set
            {
                if (value == _isDetectionAvailable)
                {
                    return;
                }

                _isDetectionAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsEffectAvailable
        {
            get => _isEffectAvailable;
            private set
            {
                if (value == _isEffectAvailable)
                {
                    return;
                }

                _isEffectAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsCauseAvailable
        {
            get => _isCauseAvailable;
            private set
            {
                if (value == _isCauseAvailable)
                {
                    return;
                }

                _isCauseAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsPreventionAvailable
        {
            get => _isPreventionAvailable;
            private set
            {
                if (value == _isPreventionAvailable)
                {
                    return;
                }

                _isPreventionAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsImagesAvailable
        {
            get => _isImagesAvailable;
            private set
            {
                if (value == _isImagesAvailable)
                {
                    return;
                }

                _isImagesAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsAnimationAvailable
        {
            get => _isAnimationAvailable;
            private set
            {
                if (value == _isAnimationAvailable)
                {
                    return;
                }

                _isAnimationAvailable = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the property whose setter called this, so the
        /// setters pass no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The model's result is read directly by UpdateView, so it must not be null.
        /// </summary>
        public void UpdateViewForDefect(IDefect defect)
        {
            var defectMainPagePermission = _model.GetDefectDataAvailability(defect);
            UpdateView(defectMainPagePermission);
        }

        /// <summary>
        /// Flags are copied one at a time in this order, and each changed flag raises its own
        /// event. A listener reacting to an early event can therefore see later flags still holding
        /// the previous defect's values. Example: going from a defect with Fixit true and Sop false
        /// to one with both true raises only IsSopAvailable.
        /// </summary>
        private void UpdateView(IDefectMainPagePermission defectMainPagePermission)
        {
            IsFixitAvailable = defectMainPagePermission.IsFixitAvailable;
            IsSopAvailable = defectMainPagePermission.IsSopAvailable;
            IsDescriptionAvailable = defectMainPagePermission.IsDescriptionAvailable;
            IsDetectionAvailable = defectMainPagePermission.IsDetectionAvailable;
            IsEffectAvailable = defectMainPagePermission.IsEffectAvailable;
            IsCauseAvailable = defectMainPagePermission.IsCauseAvailable;
            IsPreventionAvailable = defectMainPagePermission.IsPreventionAvailable;
            IsImagesAvailable = defectMainPagePermission.IsImagesAvailable;
            IsAnimationAvailable = defectMainPagePermission.IsAnimationAvailable;
        }
    }
}
