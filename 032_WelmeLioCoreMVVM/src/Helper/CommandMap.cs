/*
 * Builds WPF CommandBinding objects that route a routed command (the definition) to a handler. The
 * handler is either another ICommand, optionally with a fallback parameter, or handlers the caller
 * supplies. The Exceute and CanExceute overloads are the bodies that the bindings call. Each of
 * them returns without acting when its target is null, which leaves args.CanExecute unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WelmeLio.Core.MVVM.Helper {
    public static class CommandMap {

        /// <summary>
        /// basic
        /// </summary>
        public static CommandBinding MapTo(this ICommand cmdDefinition, ICommand cmdImplementation) {
            // The lambdas capture cmdImplementation, so the binding keeps it alive. Both callbacks
            // forward args.Parameter, the parameter carried by the routed event.
            return new CommandBinding(
                cmdDefinition,
                (sender, args) => Exceute(sender, args, cmdImplementation),
                (sender, args) => CanExceute(sender, args, cmdImplementation)
                );
        }

        /// <summary>
        /// alt parameters
        /// </summary>
        public static CommandBinding MapTo(this ICommand cmdDefinition, ICommand cmdImplementation, object paramsAlt) {
            // paramsAlt is captured when the binding is created and is used only when the routed
            // event brings no parameter.
            return new CommandBinding(
                cmdDefinition,
                (sender, args) => Exceute(sender, args, cmdImplementation, paramsAlt),
                (sender, args) => CanExceute(sender, args, cmdImplementation, paramsAlt)
                );
        }

        /// <summary>
        /// alt handlers
        /// </summary>
        public static CommandBinding MapTo(this ICommand cmdDefinition, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute) {
            // The handlers are handed to CommandBinding exactly as given.
            return new CommandBinding(
                cmdDefinition,
                executed,
                canExecute
                );
        }

        /// <summary>
        /// handlers
        /// </summary>
        public static void Exceute(object sender, ExecutedRoutedEventArgs args, ICommand command) {
            // With a null command, executing silently does nothing.
            if (command == null) return;
            command.Execute(args.Parameter);
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, ICommand command) {
            if (command == null) return;
            // The inner command's answer is written back onto the routed args, and that is how WPF
            // learns whether the command is enabled.
            args.CanExecute = command.CanExecute(args.Parameter);
        }

        public static void Exceute(object sender, ExecutedRoutedEventArgs args, ICommand command, object paramsAlt) {
            if (command == null) return;
            // Example: a source with no CommandParameter gives a null args.Parameter, so paramsAlt
            // is passed. With a CommandParameter of 5, the value 5 is passed and paramsAlt is
            // ignored.
            command.Execute(args.Parameter ?? paramsAlt);
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, ICommand command, object paramsAlt) {
            if (command == null) return;
            args.CanExecute = command.CanExecute(args.Parameter ?? paramsAlt);
        }

        public static void Exceute(object sender, ExecutedRoutedEventArgs args, Action<object, ExecutedRoutedEventArgs, object> action) {
            if (action == null) return;
            // This overload always hands null as the third argument.
            action(sender, args, null);
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, Func<object, CanExecuteRoutedEventArgs, object, bool> action) {
            if (action == null) return;
            args.CanExecute = action(sender, args, null);
        }

        public static void Exceute(object sender, ExecutedRoutedEventArgs args, Action<object, ExecutedRoutedEventArgs, object> action, object paramsAlt) {
            if (action == null) return;
            // Here paramsAlt is passed whatever args.Parameter holds. The ICommand overloads, by
            // contrast, fall back to it only on null.
            action(sender, args, paramsAlt);
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, Func<object, CanExecuteRoutedEventArgs, object, bool> action, object paramsAlt) {
            if (action == null) return;
            args.CanExecute = action(sender, args, paramsAlt);
        }
    }
}
