using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

using App.Ui;
using App.Color;

namespace App.Presets {
	/// <summary>One rendering level of an image pyramid.</summary>
	internal abstract class PyramidLevel {
		/// <summary>The index of this level.</summary>
		protected int levelIndex;

		/// <summary>Fires when the load progress was updated.</summary>
		public ChangeNotifier loadProgressChanged;

		/// <summary>The last reported load progress (0 to 1).</summary>
		public float loadProgress;

		/// <summary>
		/// The handler list is changed only under the instance lock; RaiseChanged copies it to a
		/// local first, so a concurrent remove cannot leave it null between the check and the call.
		/// </summary>
		private EventHandler changed;

		/// <summary>Fires when the render progress was updated.</summary>
		public ChangeNotifier renderProgressChanged;

		/// <summary>The last reported render progress.</summary>
		public float renderProgress;

		/// <summary>Indicates the current state of the level.</summary>
		public LevelState state;

		/// <summary>
		/// Only set through ImagePyramid.SetSuspended in this code; the level itself never reads it
		/// here.
		/// </summary>
		public bool isSuspended;

		/// <summary>Delegate to the function returning the render size.</summary>
		protected PyramidLevel.SizeProvider sizeProvider;

		public abstract void Invalidate();

		/// <summary>Returns the inner 8 bit image</summary>
		public abstract Bitmap8 GetImage8();

		/// <summary>Returns the inner 16 bit image</summary>
		public abstract Bitmap16 GetImage16();

		public abstract void EnsureLoaded();

		public abstract void Load();

		public abstract void Unload();

		public abstract void RotateClockwise();

		public abstract void RotateCounterClockwise();

		public abstract void FlipHorizontal();

		public abstract void FlipVertical();

		public abstract Bitmap8 GetHistogram();

		/// <summary>Reads the rendered pixel at the given coordinate.</summary>
		///
		/// <returns>If the function was successful.</returns>
		public abstract unsafe bool TryReadPixels(int x, int y, float* red, float* green, float* blue);

		/// <summary>Reads the CIE xy chromaticity at the given coordinate.</summary>
		///
		/// <returns>If the function was successful.</returns>
		public abstract bool TryReadChromaticity(int x, int y, ref float chromaX, ref float chromaY);

		/// <summary>Gets the render size for this level.</summary>
		///
		/// <returns>The render size.</returns>
		public abstract Size GetSize();

		/// <summary>Locks or unlocks rendering access.</summary>
		///
		/// <param name="locked">If true, lock access.</param>
		/// <param name="colorSpace">The required colour space.</param>
		/// <param name="bitsPerChannel">The bits per channel requirement (8 or 16).</param>
		public abstract void SetLock(bool locked, RenderColorSpace colorSpace, int bitsPerChannel);

		public abstract void Release();

		/// <summary>Returns a label for this level.</summary>
		public abstract string GetLabel();

		/// <summary>
		/// A new level starts in Value2, which the pyramid treats as not ready to render until a
		/// size provider is set.
		/// </summary>
		public PyramidLevel(int levelIndex)
		{
			this.levelIndex = levelIndex;
			state = LevelState.Value2;
			isSuspended = false;
			sizeProvider = null;
			loadProgressChanged = new ChangeNotifier();
			renderProgressChanged = new ChangeNotifier();
		}

		public virtual void Initialize()
		{
			// Initialize only moves a level out of the default state, so a level still in Value2
			// stays there.
			if (state == default(LevelState)) {
				state = LevelState.Value1;
			}
		}

		public virtual float GetLoadProgress()
		{
			return loadProgress;
		}

		/// <summary>Stores the load progress and notifies its listeners.</summary>
		protected void SetLoadProgress(float value)
		{
			loadProgress = value;
			loadProgressChanged.Raise();
		}

		/// <summary>Stores the render progress and notifies its listeners.</summary>
		protected void SetRenderProgress(float value)
		{
			renderProgress = value;
			renderProgressChanged.Raise();
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		protected void RaiseChanged(Object sender, EventArgs e)
		{
			EventHandler handler = changed;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>Sets the render size function.</summary>
		///
		/// <param name="provider">The function returning the render size.</param>
		public virtual void SetSizeProvider(PyramidLevel.SizeProvider provider)
		{
			Unload();
			sizeProvider = provider;
			// Unloading before swapping the provider drops images rendered at the old size; the
			// level is then marked Value1 so it will load again.
			state = LevelState.Value1;
		}

		/// <summary>Render size.</summary>
		///
		/// <returns>The render size.</returns>
		public delegate System.Drawing.Size SizeProvider();
	}
}
