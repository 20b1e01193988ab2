/*
 * A window that draws its own header: its content, title and icon path are dependency properties,
 * and minimize, maximize, close and header double-click are commands. The constructor builds the
 * commands, loads the markup and then sets DataContext to the window itself, so the markup binds
 * directly to these members.
 */
using System.Windows;
using System.Windows.Input;

using SELDAVEX.Common.UI.Commands;

namespace ZALNERO.Atlas.UI
{
   /// <summary>
   /// Interaction logic for DefaultHeaderedWindow.xaml
   /// </summary>
   public partial class DefaultHeaderedWindow
   {
      /// <summary>
      /// The content of the window, as a <see cref="FrameworkElement"/>
      /// </summary>
      public FrameworkElement WindowContent
      {
         get => (FrameworkElement) this.GetValue(WindowContentProperty);
         set => this.SetValue(WindowContentProperty, value);
      }
      public static readonly DependencyProperty WindowContentProperty =
         DependencyProperty.Register(nameof(WindowContent), typeof(FrameworkElement), typeof(DefaultHeaderedWindow), new PropertyMetadata(null));

      /// <summary>
      /// The title of the window, as a string
      /// </summary>
      public string WindowTitle
      {
         get => (string) this.GetValue(WindowTitleProperty);
         set => this.SetValue(WindowTitleProperty, value);
      }
      public static readonly DependencyProperty WindowTitleProperty =
         DependencyProperty.Register(nameof(WindowTitle), typeof(string), typeof(DefaultHeaderedWindow), new PropertyMetadata(null));

      /// <summary>
      /// The Icon source of the window, as a string
      /// </summary>
      public string IconSource
      {
         get => (string) this.GetValue(IconSourceProperty);
         set => this.SetValue(IconSourceProperty, value);
      }
      public static readonly DependencyProperty IconSourceProperty =
         DependencyProperty.Register(nameof(IconSource), typeof(string), typeof(DefaultHeaderedWindow), new PropertyMetadata(null));
      /// <summary>
      /// The close the window command
      /// </summary>
      public ICommand CloseCommand { get; private set; }

      /// <summary>
      /// The minimize the window command
      /// </summary>
      public ICommand MinimizeCommand { get; private set; }

      /// <summary>
      /// The maximize the window command
      /// </summary>
      public ICommand MaximizeCommand { get; private set; }
      /// <summary>
      /// Event to call when left button clicked on header
      /// </summary>
      public ICommand MouseLeftButtonDownOnHeader { get; private set; }

      /// <summary>
      /// Receives the raw mouse event as the command parameter; any other parameter is ignored, and
      /// only a double click, a ClickCount of 2 or more, acts, toggling between Maximized and
      /// Normal.
      /// </summary>
      private void MouseLeftButtonDownOnHeaderImplementation(object obj)
      {
         if (!(obj is MouseButtonEventArgs args)) return;

          if(args.ClickCount >=2)
             WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal: WindowState.Maximized;
      }
      
      public DefaultHeaderedWindow()
      {

         // The commands are plain properties without change notification, so they are assigned
         // before DataContext is set; an assignment after that would not reach bindings already
         // evaluated.
         MinimizeCommand = new DelegateCommand(c =>
         {
            WindowState = WindowState.Minimized;
         });

         MaximizeCommand = new DelegateCommand(c =>
         {
            // Any state other than Maximized, Minimized included, goes to Maximized, and Maximized
            // returns to Normal.
            WindowState = (WindowState != WindowState.Maximized) ? WindowState.Maximized : WindowState.Normal;
         });

         CloseCommand = new DelegateCommand(c =>
         {
            Close();
         });
         MouseLeftButtonDownOnHeader=new DelegateCommand(MouseLeftButtonDownOnHeaderImplementation);
         InitializeComponent();
         // With the window as its own DataContext, bindings in its markup resolve against
         // WindowTitle, IconSource, WindowContent and the commands instead of any inherited
         // context.
         this.DataContext = this;
      }
   }
}
