using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

using App.Ui;
using App.Color;

namespace App.Presets {
	/// <summary>Interface between the renderer levels and attached clients.</summary>
	internal abstract class ImagePyramid : AbstractProperty {
		/// <summary>The level array.</summary>
		protected PyramidLevel[] levels;

		public abstract void SetWhiteBalancePoint(float x, float y);

		public abstract void RotateClockwise();

		public abstract void RotateCounterClockwise();

		public abstract void FlipHorizontal();

		public abstract void FlipVertical();

		/// <summary>Constructor for derived classes.</summary>
		///
		/// <param name="id">The id.</param>
		/// <param name="history">The history manager.</param>
		/// <param name="levelCount">The number of levels.</param>
		public ImagePyramid(string id, HistoryManager history, int levelCount)
			: base(id, history) {
			bool constructed = false;
			try {
				// Levels are only allocated here; derived classes must fill every slot before any
				// level method is used.
				levels = new PyramidLevel[levelCount];
				constructed = true;
			} finally {
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void ClearLevels()
		{
			if (levels != null) {
				// Only the array reference is dropped; the levels themselves are not released
				// here.
				levels = null;
			}
		}

		/// <summary>Initializes all levels.</summary>
		///
		protected override void RaiseChanged()
		{
			// Every slot must be filled, or this throws on a null level.
			for (int i = 0; i < levels.Length; i++) {
				levels[i].Initialize();
			}
			base.RaiseChanged();
		}

		/// <summary>Adds a load-progress handler to the given level.</summary>
		///
		/// <param name="level">The level.</param>
		/// <param name="handler">The handler.</param>
		public virtual void AddLoadProgressHandler(int level, VoidCallback handler)
		{
			levels[level].loadProgressChanged.Subscribe(handler);
		}

		/// <summary>Removes a load-progress handler from the given level.</summary>
		///
		/// <param name="level">The level.</param>
		/// <param name="handler">The handler.</param>
		public virtual void RemoveLoadProgressHandler(int level, VoidCallback handler)
		{
			levels[level].loadProgressChanged.Unsubscribe(handler);
		}

		/// <summary>Gets the load progress of the given level.</summary>
		///
		/// <param name="level">The level.</param>
		public virtual float GetLoadProgress(int level)
		{
			return levels[level].GetLoadProgress();
		}

		/// <summary>Gets the state of the given level.</summary>
		///
		/// <param name="level">The level.</param>
		public virtual LevelState GetState(int level)
		{
			return levels[level].state;
		}

		public virtual string GetLabel(int level)
		{
			return levels[level].GetLabel();
		}

		public void InvalidateBaseLevel()
		{
			levels[0].Invalidate();
		}

		/// <summary>Gets the rendered image of the specified level.</summary>
		///
		/// <param name="level">The level.</param>
		public virtual Bitmap8 GetRenderedImage(int level)
		{
			PyramidLevel pyramidLevel = levels[level];
			// Value2 marks a level with no size provider, so rendering is refused.
			if (pyramidLevel.state == LevelState.Value2) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Invalid operation, the renderer is not ready to render.", 261, "XXXOLOmwDqjrhIJGYZbiSOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOxWDZWXyUyPQKfUOAraokJdneYCnzGzKrEpyuvxgnIdjgjhpKxPzrryKpwqvdQTqhYhzhOVnkkJHKflTGJZmmJwVHvOkcpwCOLOXXX");
			}
			return pyramidLevel.GetImage8();
		}

		/// <summary>Gets a thumbnail of the image rendered at level 1.</summary>
		///
		/// <param name="size">The thumbnail size.</param>
		///
		/// <returns>the thumbnail or null if no image is available</returns>
		public virtual Bitmap GetThumbnail(int size)
		{
			Bitmap result;
			Bitmap8 source;
			Bitmap thumbnail = null;
			try {
				result = null;
				// Level 1 is loaded on demand when it is in Value1, and the image is used only
				// once it reaches the default state.
				if (GetState(1) == LevelState.Value1) {
					LoadLevel(1);
				}
				if (GetState(1) == default(LevelState)) {
					source = GetRenderedImage(1);
					if (null != source) {
						result = BitmapConverter.ToBitmap(source);
					}
				}
				if (null != result) {
					thumbnail = ImageResampler.Resize(result, size, InterpolationMode.Default);
					result.Dispose();
				}
			} catch (Exception) {
			}
			return thumbnail;
		}

		/// <summary>Gets the histogram of level 1.</summary>
		public virtual Bitmap8 GetHistogram()
		{
			PyramidLevel pyramidLevel = levels[1];
			if (pyramidLevel.state == LevelState.Value2) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Invalid operation, the renderer is not ready to render.", 356, "XXXOLOmwDqjrhIJGYZbiSOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOjrHKoMkNTEwkReKywenxkJkitKLdDOYkWhhRdLrGkldpgoONqvISZRZMqpweeEAttrYqVFkqpNQhoVWSehAmZulPSFfpefqoyOLOXXX");
			}
			return pyramidLevel.GetHistogram();
		}

		/// <summary>Reads the pixel at the given coordinate on the given level.</summary>
		///
		/// <returns>If the function was successful</returns>
		public virtual unsafe bool TryReadPixels(int level, int x, int y, float* red, float* green, float* blue)
		{
			return levels[level].TryReadPixels(x, y, red, green, blue);
		}

		/// <summary>Reads the CIE xy chromaticity at the given coordinate on the given level.</summary>
		///
		/// <returns>If the function was successful</returns>
		public virtual bool TryReadChromaticity(int level, int x, int y, ref float chromaX, ref float chromaY)
		{
			return levels[level].TryReadChromaticity(x, y, ref chromaX, ref chromaY);
		}

		/// <summary>Releases all levels.</summary>
		///
		public virtual void ReleaseAll()
		{
			for (int i = 0; i < levels.Length; i++) {
				levels[i].Release();
			}
		}

		/// <param name="level">The level.</param>
		public virtual void LoadLevel(int level)
		{
			levels[level].Load();
		}

		/// <param name="level">The level.</param>
		public virtual void PrepareLevel(int level)
		{
			levels[level].EnsureLoaded();
		}

		/// <param name="level">The level.</param>
		public virtual void UnloadLevel(int level)
		{
			levels[level].Unload();
		}

		/// <summary>Returns the callback used for export rendering.</summary>
		public ImageExporterBase.RenderCallback CreateExportCallback()
		{
			return new ImageExporterBase.RenderCallback(ExportLevel);
		}

		/// <summary>Renders the base level for export.</summary>
		///
		/// <param name="bitsPerChannel">The bits per channel (8 or 16).</param>
		/// <param name="colorSpace">The colour space to render in.</param>
		/// <param name="buffer">The resulting image.</param>
		public void ExportLevel(int bitsPerChannel, RenderColorSpace colorSpace, ref ImageBuffer buffer)
		{
			buffer = null;
			// The base level is unlocked with the requested colour space and depth for the duration
			// of the export.
			levels[0].SetLock(false, colorSpace, bitsPerChannel);
			try {
				levels[0].EnsureLoaded();
				PyramidLevel level = levels[0];
				LevelState state = level.state;
				// The default state means rendering finished; any other state after loading is a
				// failure.
				if (state == default(LevelState)) {
					// Depths other than 8 and 16 return a null buffer without throwing.
					if (bitsPerChannel == 8) {
						buffer = level.GetImage8().ToImageBuffer(false);
					} else if (bitsPerChannel == 16) {
						buffer = level.GetImage16().ToImageBuffer(false);
					}
				} else {
					// Value4 is reported as running out of memory and raised as an OutOfMemoryError,
					// so it can be told apart from other failures.
					if (state == LevelState.Value4) {
						throw new OutOfMemoryError(OloLocalize.Translations.InternalError, "Out of memory during export rendering.", 518, "XXXOLOmwDqjrhIJGYZbiSOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOonFRHrJqVohSYWPBwNXLjZicCTPhJsQgyrpQTWrJauGOMeDEljeDDGWkGltILUeqDDcZdvuKYxmvIckBtUDHsgZVFHMJTaposWKdGoetdRvoGaYWxcuRGJIMTngOvIKOLOXXX");
					}
					throw new AppException(OloLocalize.Translations.InternalError, "Failure during export rendering.", 522, "XXXOLOmwDqjrhIJGYZbiSOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOonFRHrJqVohSYWPBwNXLjZicCTPhJsQgyrpQTWrJauGOMeDEljeDDGWkGltILUeqDDcZdvuKYxmvIckBtUDHsgZVFHMJTaposWKdGoetdRvoGaYWxcuRGJIMTngOvIKOLOXXX");
				}
			} finally {
				// The lock is restored to the 8 bit, Value0 setting even when rendering throws.
				levels[0].SetLock(true, RenderColorSpace.Value0, 8);
			}
		}

		/// <summary>Adds a render-progress handler to the given level.</summary>
		///
		/// <param name="level">The level.</param>
		/// <param name="handler">The handler.</param>
		public virtual void AddRenderProgressHandler(int level, VoidCallback handler)
		{
			levels[level].renderProgressChanged.Subscribe(handler);
		}

		/// <summary>Removes a render-progress handler from the given level.</summary>
		///
		/// <param name="level">The level.</param>
		/// <param name="handler">The handler.</param>
		public virtual void RemoveRenderProgressHandler(int level, VoidCallback handler)
		{
			levels[level].renderProgressChanged.Unsubscribe(handler);
		}

		/// <summary>Gets the render size of the given level.</summary>
		///
		/// <param name="level">The level.</param>
		public virtual Size GetSize(int level)
		{
			return levels[level].GetSize();
		}

		/// <summary>Sets the render size function on the given level.</summary>
		///
		/// <param name="level">The level, greater than zero.</param>
		/// <param name="provider">The function returning the render size.</param>
		public virtual void SetSizeProvider(int level, PyramidLevel.SizeProvider provider)
		{
			// Level 0 is the export level, so its size provider cannot be replaced through this
			// method.
			if (level <= 0) {
				throw new ArgumentError(OloLocalize.Translations.InternalError, "The pLevel argument must be greater than zero", 637, "XXXOLOmwDqjrhIJGYZbiSOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOVWoHlMpxeebkXbFophVWilzqJFNmGlfYdaHQSdVRqUVvIiRjDBrsmgzYLZaHsvfSMKmBgDCRYXHIVkdhTSVVLrmWDveRQqJpQzrMyauGxiGMwqkDvTnJnyrNajWwkJxIRIQeOLOXXX");
			}
			levels[level].SetSizeProvider(provider);
		}

		public void SetSuspended(int level, bool suspended)
		{
			levels[level].isSuspended = suspended;
		}

		/// <summary>Gets the level object at the specified index. Internal use only</summary>
		///
		/// <param name="level">The level.</param>
		public PyramidLevel GetLevel(int level)
		{
			return levels[level];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				try {
					ClearLevels();
				} finally {
					// The base is disposed even if clearing the levels throws.
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
