using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SafirAppFramework
{
    /// <summary>
    /// Describes an application hosted by DetailedSafirWindow: its names, accent color and the
    /// modules listed in the navigation, in order.
    /// </summary>
    public class SafirAppDefinition
    {
        public string AppName { get; set; } = "";
        public string AppVersion { get; set; } = "";
        public string Brand { get; set; } = "";
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public string AccentColor { get; set; } = "";
        public string DataFileName { get; set; } = "";
        public List<SafirModuleDefinition> Modules { get; set; } = new();
    }

    /// <summary>
    /// One navigation entry. CustomViewBuilder fills the module's panel the first time the module
    /// is shown.
    /// </summary>
    public class SafirModuleDefinition
    {
        public string Key { get; set; } = "";
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public string SingularName { get; set; } = "";
        public string MetricLabel { get; set; } = "";
        public string WorkflowHint { get; set; } = "";
        public Action<StackPanel, DetailedSafirWindow>? CustomViewBuilder { get; set; }
    }

    /// <summary>
    /// Dark shell window: a navigation column with one button per module, a header for the current
    /// module, its view in a vertical ScrollViewer and a status line at the bottom.
    /// </summary>
    public class DetailedSafirWindow : Window
    {
        private readonly Dictionary<SafirModuleDefinition, StackPanel> _views = new();
        private readonly ScrollViewer _content = new() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(20) };
        private readonly TextBlock _moduleTitle = new() { FontSize = 18, FontWeight = FontWeights.Bold, Foreground = Brushes.White };
        private readonly TextBlock _moduleSubtitle = new() { Foreground = Brushes.LightGray };
        private readonly TextBlock _moduleHint = new() { Foreground = Brushes.Gray, FontStyle = FontStyles.Italic };
        private readonly TextBlock _status = new() { Foreground = Brushes.LightGray, Margin = new Thickness(20, 6, 20, 6) };

        public Brush AccentBrush { get; }

        /// <summary>
        /// Builds the shell only. No module view is built here, because the derived window loads
        /// its data after this constructor returns; the first module is shown once the window has
        /// loaded.
        /// </summary>
        public DetailedSafirWindow(SafirAppDefinition definition)
        {
            AccentBrush = (Brush)new BrushConverter().ConvertFromString(definition.AccentColor)!;
            Title = $"{definition.AppName} {definition.AppVersion} - {definition.Title}";
            Width = 1480; Height = 920; WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = new SolidColorBrush(Color.FromRgb(2, 6, 23));

            // The views give their grids white text, which the grids hand down to rows and column
            // headers, so both get a dark background.
            Resources[typeof(DataGridRow)] = new Style(typeof(DataGridRow)) { Setters = { new Setter(BackgroundProperty, new SolidColorBrush(Color.FromRgb(15, 23, 42))) } };
            Resources[typeof(DataGridColumnHeader)] = new Style(typeof(DataGridColumnHeader)) { Setters = { new Setter(BackgroundProperty, new SolidColorBrush(Color.FromRgb(30, 41, 59))) } };

            var nav = new StackPanel { Width = 240, Background = new SolidColorBrush(Color.FromRgb(17, 24, 39)) };
            nav.Children.Add(new TextBlock { Text = definition.Brand, Foreground = AccentBrush, FontWeight = FontWeights.Black, Margin = new Thickness(12, 16, 12, 2) });
            nav.Children.Add(new TextBlock { Text = $"{definition.AppName} {definition.AppVersion}", FontSize = 20, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(12, 0, 12, 4) });
            nav.Children.Add(new TextBlock { Text = definition.Subtitle, Foreground = Brushes.LightGray, FontSize = 11, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12, 0, 12, 16) });
            foreach (var module in definition.Modules) AddStyledButton(nav, module.Title, (s, e) => ShowModule(module));

            var header = new StackPanel { Margin = new Thickness(20, 16, 20, 0) };
            header.Children.Add(_moduleTitle); header.Children.Add(_moduleSubtitle); header.Children.Add(_moduleHint);

            var main = new DockPanel();
            DockPanel.SetDock(header, Dock.Top); main.Children.Add(header);
            DockPanel.SetDock(_status, Dock.Bottom); main.Children.Add(_status);
            main.Children.Add(_content);

            var root = new DockPanel();
            DockPanel.SetDock(nav, Dock.Left); root.Children.Add(nav);
            root.Children.Add(main);
            Content = root;

            Loaded += (s, e) => { if (definition.Modules.Count > 0) ShowModule(definition.Modules[0]); };
        }

        /// <summary>
        /// Builds a module's view on its first visit and shows the same panel on later visits, so
        /// the views keep their controls and selections.
        /// </summary>
        private void ShowModule(SafirModuleDefinition module)
        {
            if (!_views.TryGetValue(module, out var panel))
            {
                panel = new StackPanel();
                module.CustomViewBuilder?.Invoke(panel, this);
                _views[module] = panel;
            }
            _moduleTitle.Text = module.Title; _moduleSubtitle.Text = module.Subtitle; _moduleHint.Text = module.WorkflowHint;
            _content.Content = panel;
        }

        public void AddStyledButton(Panel panel, string text, RoutedEventHandler onClick)
        {
            var button = new Button { Content = text, Background = AccentBrush, Foreground = Brushes.White, BorderThickness = new Thickness(0), Padding = new Thickness(10, 6, 10, 6), Margin = new Thickness(4) };
            button.Click += onClick;
            panel.Children.Add(button);
        }

        /// <summary>
        /// Shows the message in the status line.
        /// </summary>
        public void Log(string message) => _status.Text = message;
    }
}
