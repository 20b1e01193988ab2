using System;
using System.Windows;
using System.Windows.Media;
using SELDAVEX.Common.UI.Commands;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Class that describes an item on the button tool bar
    /// </summary>
    public class ButtonToolBarItem : DependencyObject, IButtonToolBarItem
    {
        /// <summary>
        /// Identifies the <see cref="ItemToolTip"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemToolTipProperty =
            DependencyProperty.Register("ItemToolTip", typeof(string), typeof(ButtonToolBarItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ItemImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemImageProperty =
            DependencyProperty.Register("ItemImage", typeof(Geometry), typeof(ButtonToolBarItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="KeepState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty KeepStateProperty =
            DependencyProperty.Register("KeepState", typeof(bool), typeof(ButtonToolBarItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ButtonToolBarItem), new PropertyMetadata(false));

        /// <summary>
        /// Action method to call when the item has been clicked
        /// </summary>
        public Action ItemClickedEvent { get; set; }

        /// <summary>
        /// Gets or sets the click command.
        /// </summary>
        public System.Windows.Input.ICommand ClickCommand { get; set; }

        /// <summary>
        /// Id for the button
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the button
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// ToolTip related to the button
        /// </summary>
        public string ItemToolTip
        {
            get { return (string)GetValue(ItemToolTipProperty); }
            set { SetValue(ItemToolTipProperty, value); }
        }

        /// <summary>
        /// An image path if required.
        /// </summary>
        public Geometry ItemImage
        {
            get { return (Geometry)GetValue(ItemImageProperty); }
            set { SetValue(ItemImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the CanExecuteCommand function
        /// </summary>
        public Func<bool> CanExecuteCommand { get; set; }

        /// <summary>
        /// Gets or sets the HasPermission function
        /// </summary>
        public Func<bool> HasPermission { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [keep state] (indicates whether should the button act like toggle befaviour button)
        /// </summary>
        public bool KeepState
        {
            get { return (bool)GetValue(KeepStateProperty); }
            set { SetValue(KeepStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonToolBarItem"/> class.
        /// </summary>
        /// <param name="id">Id for the button.</param>
        /// <param name="name">Name of the button.</param>
        /// <param name="tooltip">ToolTip of the button.</param>
        /// <param name="imageFill">Image geometry of the button.</param>
        /// <param name="keepState">Whether the button acts like a toggle button.</param>
        public ButtonToolBarItem(Guid id, string name, string tooltip, Geometry imageFill, bool keepState = false)
        {
            KeepState = keepState;
            CanExecuteCommand = () => true;
            HasPermission = () => true;

            Id = id;
            ItemName = name;
            ItemImage = imageFill;
            ItemToolTip = tooltip;
            ClickCommand = new DelegateCommand(c =>
                {
                    DoSomething();
                    CauseButtonClick(true, true);
                },
                CanExecute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonToolBarItem"/> class.
        /// </summary>
        public ButtonToolBarItem()
        {
            CanExecuteCommand = () => true;
            HasPermission = () => true;

            ClickCommand = new DelegateCommand(c =>
                {
                    DoSomething();
                    CauseButtonClick(true, true);
                },
                CanExecute);
        }

        /// <summary>
        /// Causes the button click.
        /// </summary>
        /// <param name="checkPermission">if set to <c>true</c> [check permission] (permission check before causing the click).</param>
        /// <param name="checkCanExecute">if set to <c>true</c> [check can execute] (utilizes can execute method check before causing the click).</param>
        public void CauseButtonClick(bool checkPermission, bool checkCanExecute)
        {
            if (checkPermission && !HasPermission())
            {
                return;
            }

            if (checkCanExecute && !CanExecuteCommand())
            {
                return;
            }
            
            ItemClickedEvent?.Invoke();
        }

        /// <summary>
        /// Does the something.
        /// </summary>
        private void DoSomething()
        {

        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>
        /// True if this instance can execute otherwise, false
        /// </returns>
        private bool CanExecute(object obj)
        {
            return CanExecuteCommand() && HasPermission();
        }
    }
}
