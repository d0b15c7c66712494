/*
 * Replaces Chromium's native right-click menu with a WPF ContextMenu on the browser control.
 * OnBeforeContextMenu can empty the menu model when ContextMenuDisabled is set. RunContextMenu
 * copies each entry's label, command id and enabled flag into MenuItems, and each item's command
 * passes its id to ContextMenuActions, which calls the matching browser or frame method. Every
 * change to the WPF control goes through its Dispatcher, because CefSharp calls these handlers
 * outside the WPF thread. Closing the menu cancels the CEF callback, and dismissal clears the
 * control's ContextMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using CefSharp;
using CefSharp.Structs;
using CefSharp.Wpf;

namespace ElneTo
{
    /// <summary>
    /// CefSharp Context Menu Handler used to intercept, and modify, "right click" context menu events from DG_ChromiumWebBrowser
    /// </summary>
    internal class CEFSharpContextMenuHandler : IContextMenuHandler
    {

        /// <summary>
        /// When true, OnBeforeContextMenu removes every entry Chromium proposed for the menu.
        /// </summary>
        public bool ContextMenuDisabled { get; set; }


        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            //Fires on right-click, when a menu should be created.
            if (ContextMenuDisabled)
            {
                //If the right-click menu should be disabled, clear all menu options here.
                model.Clear();
            }
        }


        /// <summary>
        /// Returning false leaves a chosen command to Chromium's default handling; items in the WPF
        /// menu built by RunContextMenu run through ContextMenuCommand instead.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            //Fires when a custom right-click option is selected.
            return false;
        }


        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            //Fires when the right-click menu is closed.

            //Dismiss our context menu
            var chromiumWebBrowser = ((ChromiumWebBrowser)browserControl);
            // Invoke blocks until the UI thread has cleared the menu, since the control's
            // ContextMenu can only be set on the control's own thread.
            chromiumWebBrowser.Dispatcher.Invoke(() => { chromiumWebBrowser.ContextMenu = null; });
        }


        /// <summary>
        /// Maps a CEF menu command id to a call on the browser that raised the menu; the params are
        /// kept so Find and AddToDictionary can use the selection and misspelled word captured at
        /// right-click time.
        /// </summary>
        private class ContextMenuActions
        {
            private IBrowser browser;
            private IContextMenuParams parameters;

            public ContextMenuActions(IBrowser _browser, IContextMenuParams _parameters)
            {
                this.browser = _browser;
                this.parameters = _parameters;
            }

            public void DoCommand(CefMenuCommand cmdId)
            {
                // Ids not listed here fall through and do nothing.
                switch (cmdId)
                {
                    case CefMenuCommand.Back:
                        browser.GoBack();
                        break;
                    case CefMenuCommand.Forward:
                        browser.GoForward();
                        break;
                    case CefMenuCommand.Cut:
                        browser.FocusedFrame.Cut();
                        break;
                    case CefMenuCommand.Copy:
                        browser.FocusedFrame.Copy();
                        break;
                    case CefMenuCommand.Paste:
                        browser.FocusedFrame.Paste();
                        break;
                    case CefMenuCommand.Print:
                        browser.GetHost().Print();
                        break;
                    case CefMenuCommand.ViewSource:
                        browser.FocusedFrame.ViewSource();
                        break;
                    case CefMenuCommand.Undo:
                        browser.FocusedFrame.Undo();
                        break;
                    case CefMenuCommand.StopLoad:
                        browser.StopLoad();
                        break;
                    case CefMenuCommand.SelectAll:
                        browser.FocusedFrame.SelectAll();
                        break;
                    case CefMenuCommand.Redo:
                        browser.FocusedFrame.Redo();
                        break;
                    case CefMenuCommand.Find:
                        // Searches for the text that was selected when the menu opened, passing
                        // true for forward and false for the two other flags.
                        browser.GetHost().Find(parameters.SelectionText, true, false, false);
                        break;
                    case CefMenuCommand.AddToDictionary:
                        browser.GetHost().AddWordToDictionary(parameters.MisspelledWord);
                        break;
                    case CefMenuCommand.Reload:
                        // The argument is ignoreCache: false for a normal reload here, true for
                        // ReloadNoCache below.
                        browser.Reload(false);
                        break;
                    case CefMenuCommand.ReloadNoCache:
                        browser.Reload(true);
                        break;
                }
            }
        }

        /// <summary>
        /// WPF command for one menu item; its enabled flag is fixed at construction, so CanExecute
        /// never changes and CanExecuteChanged is never raised here.
        /// </summary>
        private class ContextMenuCommand : System.Windows.Input.ICommand
        {
            public event EventHandler CanExecuteChanged = (a, b) => { };
            private ContextMenuActions action;
            private CefMenuCommand cmdId;
            private bool enabled;

            public ContextMenuCommand(ContextMenuActions _action, CefMenuCommand _cmdId, bool _enabled)
            {
                this.action = _action;
                this.cmdId = _cmdId;
                this.enabled = _enabled;
            }

            public bool CanExecute(object parameter)
            {
                return enabled;
            }

            public void Execute(object parameter)
            {
                action.DoCommand(cmdId);
            }

        }

        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            //Fires when a right-click menu is being opened (seems only used for the Optional Right-Click menu).
            var chromiumWebBrowser = ((ChromiumWebBrowser)browserControl);
            // ToList reads the whole model on the calling thread before switching to the UI
            // thread, so the dispatched lambda works on a plain list rather than the CEF model.
            var menuItems = GetMenuItems(model).ToList();

            chromiumWebBrowser.Dispatcher.Invoke(() =>
            {
                var menu = new ContextMenu() { IsOpen = true };

                //OnContextMenuDismissed isn't being fired
                //Quick fix to close requests
                RoutedEventHandler handler = null;
                // Removes itself on the first Closed event, then cancels the CEF callback unless
                // it is already disposed; once RunContextMenu returns true, CEF waits for that
                // callback to be continued or cancelled.
                handler = new RoutedEventHandler((s, e) =>
                {
                    menu.Closed -= handler;
                    if (!callback.IsDisposed)
                    {
                        callback.Cancel();
                    }
                });
                menu.Closed += handler;

                var ctxActions = new ContextMenuActions(browser, parameters);

                foreach (var chromeItem in menuItems)
                {
                    // A separator needs both conditions, no command id and a blank label; an entry
                    // with a label but NotFound still becomes a MenuItem.
                    if (chromeItem.Item2 == CefMenuCommand.NotFound && string.IsNullOrWhiteSpace(chromeItem.Item1))
                    {
                        // Add Separator
                        menu.Items.Add(new Separator());
                        continue;
                    }

                    // CEF marks access keys with '&' while WPF uses '_', so a label "&Back" shows
                    // as Back with B as its access key.
                    var menuItem = new MenuItem()
                    {
                        Header = chromeItem.Item1.Replace("&", "_"),
                        IsEnabled = chromeItem.Item3,
                        Command = new ContextMenuCommand(ctxActions, chromeItem.Item2, chromeItem.Item3)
                    };
                    menu.Items.Add(menuItem);
                }

                chromiumWebBrowser.ContextMenu = menu;
            });


            // Returning true tells CEF the menu is handled here, so Chromium shows no native menu.
            return true;
        }


        private static IEnumerable<Tuple<string, CefMenuCommand, bool>> GetMenuItems(IMenuModel model)
        {
            //Get a list of all menu commands
            for (var i = 0; i < model.Count; i++)
            {
                string label = model.GetLabelAt(i);
                CefMenuCommand command = model.GetCommandIdAt(i);
                bool useable = model.IsEnabledAt(i);

                yield return new Tuple<string, CefMenuCommand, bool>(label, command, useable);
            }
        }
    }
}
