using System;
using System.Windows;
using System.Windows.Controls;

namespace SoftwareUpdateUI.Controls
{
	/// <summary>
	/// UserControl for TextBox with Button
	/// </summary>
	public partial class BtnTextBox : UserControl
	{
		#region Constructors

		/// <summary>
		/// Initialize a new instance of <see cref="BtnTextBox"/>
		/// </summary>
		public BtnTextBox()
		{
			InitializeComponent();
		}

		#endregion

		#region Eventhandlers

		private void BtnClick_Click(object sender, RoutedEventArgs e)
		{
			// The inner button's click is raised again as this control's own bubbling Clicked
			// event. Consumers subscribe to Clicked on the BtnTextBox, not to the inner button.
			RaiseEvent(new RoutedEventArgs(ClickedEvent));
		}
		#endregion

		#region DependecyPropertyChanged
		private static void OnSomeValuePropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			BtnTextBox btnTextBox = target as BtnTextBox;

			if (btnTextBox != null)
			{
				// Keeps the inner TextBox in step when Text changes through a binding or SetValue.
				// Those paths bypass the CLR setter.
				btnTextBox.TbMain.Text = e.NewValue as string;
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Text for TextBox
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set
			{
				TbMain.Text = value;
				SetValue(TextProperty, value);
			}
		}

		public event RoutedEventHandler Clicked
		{
			add { AddHandler(ClickedEvent, value); }
			remove { RemoveHandler(ClickedEvent, value); }
		}

		#endregion

		#region DependencyProperties
		/// <summary>
		/// Идентификатор свойства зависимостей <see cref="Text"/>
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(BtnTextBox), new PropertyMetadata(String.Empty, OnSomeValuePropertyChanged));

		#endregion

		#region RoutedEvents
		/// <summary>
		/// Идентификатор маршрутного события <see cref="Clicked"/>
		/// </summary>
		private static readonly RoutedEvent ClickedEvent =
			EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BtnTextBox));
		#endregion
	}
}
