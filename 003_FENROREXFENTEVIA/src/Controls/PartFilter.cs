/*
 * Keeps a row of toggle buttons in step with dependency properties: a new Container rebuilds the
 * buttons, while Mode and PartIds only recheck them. A click works out the next selection and
 * offers it to SelectPart. The buttons change only when the bound PartIds comes back changed, so
 * whoever owns PartIds decides the selection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FENROREX.FENTEVIA.Controls
{
    /// <summary>
    /// The part selector: one button per part of <see cref="Container"/>, finish to base. A click
    /// runs <see cref="SelectPart"/> with the new selection (int[] of part ids); the buttons follow
    /// <see cref="PartIds"/>. In OnlyView mode the selection is only shown.
    /// </summary>
    public class PartFilter : StackPanel
    {
        /// <summary>
        /// Only a new container rebuilds, since the set of parts comes from it.
        /// </summary>
        public static readonly DependencyProperty ContainerProperty = DependencyProperty.Register(
            nameof(Container), typeof(ContainerView), typeof(PartFilter),
            new PropertyMetadata(null, (d, e) => ((PartFilter) d).CreateButtons()));

        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            nameof(Mode), typeof(PartFilterMode), typeof(PartFilter),
            new PropertyMetadata(PartFilterMode.SelectOne, (d, e) => ((PartFilter) d).UpdateButtons()));

        /// <summary>
        /// The default empty array is one instance shared by every filter; this class never writes
        /// into it and only reads or replaces it.
        /// </summary>
        public static readonly DependencyProperty PartIdsProperty = DependencyProperty.Register(
            nameof(PartIds), typeof(int[]), typeof(PartFilter),
            new PropertyMetadata(new int[0], (d, e) => ((PartFilter) d).UpdateButtons()));

        public static readonly DependencyProperty SelectPartProperty = DependencyProperty.Register(
            nameof(SelectPart), typeof(ICommand), typeof(PartFilter), new PropertyMetadata(null));

        public ContainerView Container
        {
            get => (ContainerView) GetValue(ContainerProperty);
            set => SetValue(ContainerProperty, value);
        }

        public PartFilterMode Mode
        {
            get => (PartFilterMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public int[] PartIds
        {
            get => (int[]) GetValue(PartIdsProperty);
            set => SetValue(PartIdsProperty, value);
        }

        public ICommand SelectPart
        {
            get => (ICommand) GetValue(SelectPartProperty);
            set => SetValue(SelectPartProperty, value);
        }

        private void CreateButtons()
        {
            // Clearing before the null check leaves an empty panel when the container is removed.
            Children.Clear();
            var container = Container;
            if (container == null)
            {
                return;
            }

            var parts = new[]
            {
                container.FinishPart, container.NeckPart, container.ShoulderPart,
                container.BodyPart, container.HeelPart, container.BasePart
            };
            // Missing parts get no button, so a container with only a body and a base shows two
            // buttons.
            foreach (var part in parts.Where(p => p != null))
            {
                var image = new Image { Source = part.NormalImageSource };
                // Tag keeps the part so that UpdateButtons can read its id back from each button.
                var button = new ToggleButton { Content = image, Height = part.PrefferedHeight, Tag = part };
                // The hovered picture shows while the part is selected or under the pointer.
                button.Checked += (s, e) => image.Source = part.HoveredImageSource;
                button.Unchecked += (s, e) => image.Source = button.IsMouseOver ? part.HoveredImageSource : part.NormalImageSource;
                button.MouseEnter += (s, e) => image.Source = part.HoveredImageSource;
                button.MouseLeave += (s, e) => image.Source = button.IsChecked == true ? part.HoveredImageSource : part.NormalImageSource;
                // Each handler closes over its own loop variable, so every button reports its own
                // part id.
                button.Click += (s, e) => OnPartClicked(part.PartId);
                Children.Add(button);
            }

            // A rebuilt row takes the current PartIds at once, before any click.
            UpdateButtons();
        }

        private void OnPartClicked(int partId)
        {
            // A null PartIds counts as no selection.
            var selected = PartIds ?? new int[0];
            // In SelectMany mode the click toggles the id and the result is sorted: with [1, 3], a
            // click on 2 gives [1, 2, 3] and a click on 3 gives [1]. In other modes the result is
            // just the clicked id, even if it was already selected.
            var partIds = Mode == PartFilterMode.SelectMany
                ? (selected.Contains(partId) ? selected.Where(id => id != partId) : selected.Concat(new[] { partId }))
                    .OrderBy(id => id).ToArray()
                : new[] { partId };

            // The buttons show the selection that comes back through PartIds, not the click.
            UpdateButtons();
            // With no command bound, or one that refuses the array, the buttons stay on the old
            // selection that UpdateButtons just restored.
            if (SelectPart?.CanExecute(partIds) == true)
            {
                SelectPart.Execute(partIds);
            }
        }

        private void UpdateButtons()
        {
            var selected = PartIds ?? new int[0];
            foreach (var button in Children.OfType<ToggleButton>())
            {
                // Setting IsChecked raises Checked or Unchecked, whose handlers also swap the
                // picture.
                button.IsChecked = selected.Contains(((PartView) button.Tag).PartId);
                // In OnlyView mode hit testing is off, so clicks never reach OnPartClicked.
                button.IsHitTestVisible = Mode != PartFilterMode.OnlyView;
            }
        }
    }
}
