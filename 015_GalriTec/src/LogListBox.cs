/*
 * A user control that shows log entries in an owner-drawn list box, coloring and giving an icon to
 * each row by its log type. Each appended entry is stored as a LogItem in a parallel ArrayList,
 * while the list box holds only a placeholder string per row. The DrawItem handler and the
 * double-click handler both use a row's index to look up its LogItem, so the two lists must stay
 * in step. The Show flags filter entries only when they are appended. Double-clicking a selected
 * row raises this control's own DoubleClick event, carrying the entry's message and level as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
namespace GalriTec
{
	public class LogListBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListBox _listBoxLog;
		private System.ComponentModel.IContainer components;
		private ImageList _imageListLog;

		//Log项链表
		private ArrayList _events;

		//显示的时间格式
		public string DateTimeFormat;

		//各种类型字符串的画刷

		public Brush InfoBrush;
		public Brush WarningBrush;

		//设置Warning信息是否可见
		private bool _showWarning = true;

		//设置Info信息是否可见
		private bool _showInfo = true;

		//设置Error信息是否可见
		private bool _showError = true;

		//设置Debug信息是否可见
		private bool _showDebug = true;

		public Brush ErrorBrush;
		public Brush DebugBrush;

		public LogListBox()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// Entry i here describes row i of _listBoxLog; drawing and double-click both index
			// this list by the list box index.
			_events = new ArrayList();

			DateTimeFormat = "[HH:mm:ss]";

			InfoBrush = Brushes.Black;
			WarningBrush = Brushes.Purple;
			ErrorBrush = Brushes.Red;
			DebugBrush = Brushes.Green;

		}

		#region 类属性的定义


		/// <summary>
		/// The setter only stores the flag, so changing it affects later appends and leaves
		/// existing rows visible. The other three Show properties work the same way.
		/// </summary>
		public bool ShowWarning
		{
			set
			{
				_showWarning = value;
			}
			get
			{
				return _showWarning;
			}
		}

		public bool ShowInfo
		{
			set
			{
				_showInfo = value;
			}
			get
			{
				return _showInfo;
			}
		}

		public bool ShowError
		{
			set
			{
				_showError = value;
			}
			get
			{
				return _showError;
			}
		}

		public bool ShowDebug
		{
			set
			{
				_showDebug = value;
			}
			get
			{
				return _showDebug;
			}
		}


		#endregion

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogListBox));
			this._listBoxLog = new System.Windows.Forms.ListBox();
			this._imageListLog = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listBox
			// 
			this._listBoxLog.BackColor = System.Drawing.SystemColors.Window;
			this._listBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listBoxLog.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this._listBoxLog.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._listBoxLog.HorizontalScrollbar = true;
			this._listBoxLog.ItemHeight = 16;
			this._listBoxLog.Location = new System.Drawing.Point(0, 0);
			this._listBoxLog.Name = "_listBoxLog";
			this._listBoxLog.ScrollAlwaysVisible = true;
			this._listBoxLog.Size = new System.Drawing.Size(315, 292);
			this._listBoxLog.TabIndex = 0;
			this._listBoxLog.DoubleClick += new System.EventHandler(this._listBoxLog_DoubleClick);
			this._listBoxLog.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this._listBoxLog_DrawItem);
			// 
			// imageListLog
			// 
			this._imageListLog.ImageSize = new System.Drawing.Size(16, 16);
			this._imageListLog.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageListLog.ImageStream")));
			this._imageListLog.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// LogListBox
			// 
			this.Controls.Add(this._listBoxLog);
			this.Name = "LogListBox";
			this.Size = new System.Drawing.Size(315, 297);
			this.ResumeLayout(false);

		}
		#endregion

		#region 公共方法的定义

		//添加一条新的日志
		//Message是日志的内容，Type是日志的类型
		public void AppendLogString( string Message, LogStringType Type, DateTime dateTime )
		{
			//各种类型不可见时忽略

			switch( Type )
			{
				// A type value outside these four cases matches no branch and is always appended.
				case LogStringType.Info:
					if( !_showInfo )
						return;
					break;
				case LogStringType.Warning:
					if( !_showWarning )
						return;
					break;
				case LogStringType.Error:
					if( !_showError )
						return;
					break;

				case LogStringType.Debug:
					if( !_showDebug )
						return;
					break;
			}

			try
			{
				// The LogItem is stored before the row is added, so any redraw caused by Items.Add
				// or by the selection change finds a matching entry.
				_events.Add( new LogItem( Message , dateTime , Type ) );

				//调用ListBox控件的Items.Add方法添加一条新项
				this._listBoxLog.Items.Add( " " );

				//重新选择最后一项
				this._listBoxLog.SelectedIndex = _listBoxLog.Items.Count - 1;
			}
			catch ( System.Exception exp )
			{
				// Failures are written to the console and not rethrown to the caller.
				Console.Write( exp );
			}
		}

		//添加一条新的Info日志
		public void AppendInfoString( string Message , DateTime dateTime )
		{
			AppendLogString( Message , LogStringType.Info , dateTime );
		}

		//添加一条新的Warning日志
		public void AppendWarningString( string Message, DateTime dateTime  )
		{
			AppendLogString( Message , LogStringType.Warning , dateTime );
		}

		//添加一条新的Error日志
		public void AppendErrorString( string Message, DateTime dateTime )
		{
			AppendLogString( Message , LogStringType.Error , dateTime );
		}

		//添加一条新的Debug日志
		public void AppendDebugString( string Message , DateTime dateTime )
		{
			AppendLogString( Message , LogStringType.Debug , dateTime );
		}

		//清理所有日志
		public void Clear()
		{
			// The draw handler is detached while both lists are emptied, then reattached.
			// HorizontalExtent is reset to 0 because the draw handler only ever widens it.
			this._listBoxLog.DrawItem -= new DrawItemEventHandler( this._listBoxLog_DrawItem );
			this._listBoxLog.Items.Clear();
			this._events.Clear();
			this._listBoxLog.HorizontalExtent = ( 0 );
			this._listBoxLog.DrawItem += new DrawItemEventHandler( this._listBoxLog_DrawItem );
		}

		#endregion


		//自绘ListBox的方法，自绘的主要目的对不同类型的日志使用不同的颜色绘制
		private void _listBoxLog_DrawItem( object sender , System.Windows.Forms.DrawItemEventArgs e )
		{
			SolidBrush brushHightlight = new SolidBrush( SystemColors.Highlight );
			Brush brushText = Brushes.White;
			bool Selected = ( e.State & DrawItemState.Selected )==DrawItemState.Selected;

			// With an empty list e.Index can be -1, so the lookup throws; the exception is
			// swallowed and the text brush stays White.
			try
			{
				//获得一个Item类型
				switch( ( (LogItem)_events[e.Index] ).Type )
				{
					case LogStringType.Info:
						brushText = InfoBrush;
						break;

					case LogStringType.Warning:
						brushText = WarningBrush;
						break;

					case LogStringType.Error:
						brushText = ErrorBrush;
						break;

					case LogStringType.Debug:
						brushText = DebugBrush;
						break;
				}
			}
				//没有Item时不处理
			catch( System.Exception ) {}



			try
			{
				//没有Item时避免失败
				if( _events.Count == 0 )
				{
					e.DrawBackground();
					return;
				}
				else
				{
					//如果被选中了则绘制一个高亮的背景矩形
					if( Selected )
					{
						e.Graphics.FillRectangle( brushHightlight , e.Bounds );
						e.DrawFocusRectangle();
						// A selected row drops its type color and uses the system highlight text
						// color instead.
						brushText = new SolidBrush( SystemColors.HighlightText );
					}
					else
					{
						e.DrawBackground();
					}
				}

				//设置绘制的左边起始位置
				int Left = 1;

				//绘制日志项的图标
				e.Graphics.DrawImage( _imageListLog.Images[(int)((LogItem)_events[e.Index]).Type] , Left , e.Bounds.Top + 1 );

				//下一段偏移
				Left += 15;

				//绘制一段文字
				e.Graphics.DrawString( ( (LogItem)_events[e.Index] ).FormattedMessage( "[HH:mm:ss] %Msg%" ) , e.Font , brushText , Left , e.Bounds.Top , StringFormat.GenericDefault );

				//如果新加入的字符串宽度大于TextBox控件的滚动宽度则修改滚动宽度
				ListBox listbox = (ListBox)sender;
				string Message = ( (LogItem)_events[e.Index] ).FormattedMessage( "[HH:mm:ss] %Msg%" );
				SizeF textSize = e.Graphics.MeasureString( Message , e.Font );
				int HExtent = (int)(textSize.Width);

				// The scroll width only grows. If the widest row measured 420 px, a later 300 px
				// row leaves it at 420 until Clear resets it to 0.
				if( listbox.HorizontalExtent < HExtent )
					listbox.HorizontalExtent = HExtent;
			}
			catch( System.Exception exp )
			{
				Console.Write( "Error in _listBoxLog_DrawItem: " + exp.Message );
			}


		}

		private LogListBoxEventHandler _doubleClickHandler;


		//双击选项时触发的事件
		public event LogListBoxEventHandler DoubleClick
		{
			add
			{
				// Subscribers are combined into one multicast delegate kept in
				// _doubleClickHandler, separate from the base control's DoubleClick handlers.
				_doubleClickHandler = ( LogListBoxEventHandler )       System.Delegate.Combine( _doubleClickHandler, value );
			}
			remove
			{
				_doubleClickHandler = ( LogListBoxEventHandler )       System.Delegate.Remove( _doubleClickHandler, value );
			}
		}	
		
		private void _listBoxLog_DoubleClick( object sender , System.EventArgs e )
		{
			// The event is raised only when a row is selected and at least one subscriber exists.
			if( !( _listBoxLog.SelectedIndex == -1 || _doubleClickHandler == null ) )
			{
				LogListBoxEvantArgs args = new LogListBoxEvantArgs();
				LogItem item = (LogItem)_events[_listBoxLog.SelectedIndex];
				args.Message = item.Message;
				// LogLevel is the enum member name as text, for example "Warning".
				args.LogLevel = item.Type.ToString();

				_doubleClickHandler( this , args );
			}
		}

	}


	//一个小类用于指定选项被双击时触发的事件数据
	public class LogListBoxEvantArgs : System.EventArgs
	{
		//消息
		private string _message;

		//消息类型
		private string _logLevel;

		/// <summary>
		/// Filled from the selected LogItem's Message in _listBoxLog_DoubleClick.
		/// </summary>
		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		public string LogLevel
		{
			get
			{
				return _logLevel;
			}
			set
			{
				_logLevel = value;
			}
		}
	}

}
