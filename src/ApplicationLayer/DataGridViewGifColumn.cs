namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;
	using ProgramRelayFBD.Properties;

	/// <summary>
	/// Represents a System.Windows.Forms.DataGridViewColumn that is capable of
	/// animating GIFs shown in its cells.
	/// </summary>
	internal sealed class DataGridViewGifColumn : DataGridViewImageColumn
	{
		#region Fields

		/// <summary>
		/// A Forms timer ticks on the UI thread, so the cell dictionary is touched on one thread
		/// only.
		/// </summary>
		private readonly System.Windows.Forms.Timer _timer = new();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridViewGifColumn"/> class.
		/// </summary>
		/// <remarks>
		/// In order for this class to function correctly, it must be created on the UI thread.
		/// </remarks>
		public DataGridViewGifColumn()
		{
			// Captured so frame updates are posted back to the creating thread; null if the column
			// is built off the UI thread.
			_synchContext = SynchronizationContext.Current;
			// A private copy is animated so the shared resource image's frame state is left
			// untouched.
			_loadingGif = ((Image)Resources.UpdateAnimation_16).Clone() as Bitmap;
			ImageAnimator.Animate(_loadingGif, delegate { });
			_animatedCells = new Dictionary<int, DataGridViewGifCell>();
			CellTemplate = new DataGridViewGifCell();
			_timer.Interval = 150;
			_timer.Tick += TimerOnTick;
			_timer.Start();
		}

		#endregion

		#region Private members

		private readonly SynchronizationContext _synchContext;
		private readonly Image _loadingGif;
		private readonly Dictionary<int, DataGridViewGifCell> _animatedCells;

		private void TimerOnTick(object sender, EventArgs eventArgs)
		{
			if(!_animatedCells.Any())
				return;
			var dgv = DataGridView;
			try
			{
				foreach(var key in _animatedCells.Keys.ToArray())
				{
					// Row indexes can be stale after rows are removed; the catch then drops all
					// entries and cells re-register on their next paint.
					dgv.InvalidateCell(Index, key);
				}
			}
			catch(ArgumentOutOfRangeException)
			{
				DataGridView.ClearSelection();
				_animatedCells.Clear();
			}
			// Advances the GIF frame after the invalidation so the next paint shows the next
			// frame.
			_synchContext.Post(param => ImageAnimator.UpdateFrames(_loadingGif), null);
		}

		#endregion

		#region Public members

		public Image LoadingGif => _loadingGif;

		public Dictionary<int, DataGridViewGifCell> AnimatedCells => _animatedCells;

		protected override void Dispose(bool disposing)
		{
			// The timer is stopped before disposal so no tick reaches a disposed grid.
			_animatedCells.Clear();
			if(_timer.Enabled)
				_timer.Stop();
			_timer.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
