/*
 * Supplies reusable predicates over routed event arguments that test for a mouse wheel direction
 * or a single arrow key. Each public property hands out a delegate bound to a private static
 * method. Each method first checks the runtime type of the arguments, so a predicate given the
 * wrong kind of event returns false instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace FENROREX.FENTEVIA.Pages
{
    public static class EventPredicates
    {
        private static bool MouseWheelUpPredicate(RoutedEventArgs e)
        {
            // A Delta of zero satisfies neither the up nor the down predicate.
            return e is MouseWheelEventArgs wheel && wheel.Delta > 0;
        }

        private static bool MouseWheelDownPredicate(RoutedEventArgs e)
        {
            return e is MouseWheelEventArgs wheel && wheel.Delta < 0;
        }

        public static Predicate<RoutedEventArgs> MouseWheelDown
        {
            get { return MouseWheelDownPredicate; }
        }

        public static Predicate<RoutedEventArgs> MouseWheelUp
        {
            get { return MouseWheelUpPredicate; }
        }

        public static Predicate<RoutedEventArgs> KeyArrowUp
        {
            get { return KeyArrowUpPredicate; }
        }

        public static Predicate<RoutedEventArgs> KeyArrowDown
        {
            get { return KeyArrowDownPredicate; }
        }

        public static Predicate<RoutedEventArgs> KeyArrowLeft
        {
            get { return KeyArrowLeftPredicate; }
        }

        public static Predicate<RoutedEventArgs> KeyArrowRight
        {
            get { return KeyArrowRightPredicate; }
        }

        private static bool KeyArrowLeftPredicate(RoutedEventArgs e)
        {
            // Only Key is compared and modifiers are not checked, so Shift+Left matches as well.
            return e is KeyEventArgs key && key.Key == Key.Left;
        }

        private static bool KeyArrowRightPredicate(RoutedEventArgs e)
        {
            return e is KeyEventArgs key && key.Key == Key.Right;
        }

        private static bool KeyArrowUpPredicate(RoutedEventArgs e)
        {
            return e is KeyEventArgs key && key.Key == Key.Up;
        }

        private static bool KeyArrowDownPredicate(RoutedEventArgs e)
        {
            return e is KeyEventArgs key && key.Key == Key.Down;
        }
    }
}
