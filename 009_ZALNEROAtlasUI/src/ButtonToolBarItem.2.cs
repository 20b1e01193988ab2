using System;
using System.Windows;
using System.Windows.Media;
using SELDAVEX.Common.UI.Commands;
using System.Windows.Input;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.UI
{
	/// <summary>
	/// Contains the item to be shown in a Button ToolBar, together with the action 
	/// </summary>
	public class ButtonToolBarItem : DependencyObject, IButtonToolBarItem
	{
		/// <summary>
		/// A dependency item to the Item's ToolTip
		/// </summary>
		public static readonly DependencyProperty ItemToolTipProperty = 
			DependencyProperty.Register("ItemToolTip", typeof(string), typeof(ButtonToolBarItem),
				new PropertyMetadata(null));
		/// <summary>
		/// A dependency item to the Item's Graphic
		/// </summary>
		public static readonly DependencyProperty ItemImageProperty = 
			DependencyProperty.Register("itemImage", typeof(Geometry), typeof(ButtonToolBarItem),
				new PropertyMetadata(null));
		/// <summary>
		/// A dependency item to set the state of the item continuosly, whether fixed selected until unselected
		/// </summary>
		public static readonly DependencyProperty KeepStateProperty =
			DependencyProperty.Register("KeepState", typeof(bool), typeof(ButtonToolBarItem),
				new PropertyMetadata(false));
		/// <summary>
		/// A dependency item to set the state of the object to selected
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = 
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(ButtonToolBarItem),
				new PropertyMetadata(false));
		/// <summary>
		/// The event which is raised when the user clicks on the item
		/// </summary>
		public Action ItemClickedEvent { get; set; }

		/// <summary>
		/// Assigns an ICommand object, which can be bound to an item control
		/// </summary>
		public ICommand ClickCommand { get; set; }
		/// <summary>
		/// The id of the item
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// The name of the item
		/// </summary>
		public string ItemName { get; set; }

		/// <summary>
		/// The tooltip of the item
		/// </summary>
		public string ItemToolTip
		{
			get => (string)GetValue(ItemToolTipProperty);
			set => SetValue(ItemToolTipProperty, value);
		}
		/// <summary>
		/// They graphic image of the item
		/// </summary>
		public Geometry ItemImage
		{
			get => (Geometry)GetValue(ItemImageProperty);
			set => SetValue(ItemImageProperty, value);
		}
		/// <summary>
		/// The conditional parameter on whether the Command can be executed, by default it is executable. 
		/// </summary>
		public Func<bool> CanExecuteCommand { get; set; }

		/// <summary>
		/// The validation on whether a user has the permission / rights to run the command or not
		/// </summary>
		public Func<bool> HasPermission { get; set; }

		/// <summary>
		/// Whether to keep the isSelected state of the Item, thus to keep the Icon to remain coloured, rather than a simple mouseover hovering
		/// </summary>
		public bool KeepState
		{
			get => (bool)GetValue(KeepStateProperty);
			set => SetValue(KeepStateProperty, value);
		}
		/// <summary>
		/// Whether the item is selected or not, relevant only when the KeepState is set to true
		/// </summary>
		public bool IsSelected
		{
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}
		/// <summary>
		/// Create a Button Bar item for the UI button bar
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="tooltip"></param>
		/// <param name="imageFill"></param>
		/// <param name="keepState"></param>
		public ButtonToolBarItem(Guid id, string name, string tooltip, Geometry imageFill, bool keepState = false)
		{
			KeepState = keepState;
			// These defaults make a new item enabled and permitted until the owner replaces the
			// delegates. Both are invoked without a null check, so neither may be set to null.
			CanExecuteCommand = () => { return true; };
			HasPermission = () => { return true; };
			Id = id;
			ItemName = name;
			ItemImage = imageFill;
			ItemToolTip = tooltip;
			// The command's CanExecute gates the bound control, and the click re-checks both
			// conditions through CauseButtonClick, so ItemClickedEvent only fires if both still
			// hold at click time.
			ClickCommand = new DelegateCommand(c =>
			{
				DoSomething();
				CauseButtonClick(true, true);
			}, CanExecute);
		}
		/// <summary>
		/// Create an Button Bar item for the UI menu bar
		/// </summary>
		public ButtonToolBarItem()
		{

			CanExecuteCommand = () => { return true; };
			HasPermission = () => { return true; };
			ClickCommand = new DelegateCommand(c =>
			{
				DoSomething();
				CauseButtonClick(true, true);
			}, CanExecute);
		}
		/// <summary>
		/// This is a hook in case when it is need to cause a button / menu item click event for the controller
		/// </summary>
		/// <param name="checkPermission"></param>
		/// <param name="checkCanExecute"></param>
		public void CauseButtonClick(bool checkPermission, bool checkCanExecute)
		{
			// Permission is tested before availability, and a failed check returns silently
			// without raising anything. Passing false skips that check, so a caller can force the
			// click.
			if (checkPermission && !HasPermission())
				return;
			if (checkCanExecute && !CanExecuteCommand())
				return;

			// With no handler attached, the click does nothing.
			ItemClickedEvent?.Invoke();
		}

		#region pseudo methods
		/// <summary>
		/// Pseudo - Method to actions
		/// </summary>
		void DoSomething()
		{

		}
		#endregion

		/// <summary>
		/// The command parameter is ignored; enablement depends only on the two delegates, and both
		/// must return true.
		/// </summary>
		private bool CanExecute(object obj)
		{
			return (CanExecuteCommand() && (HasPermission()));
		}

	}
}
