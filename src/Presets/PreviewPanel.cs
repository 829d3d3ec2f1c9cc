namespace App.Presets
{
	/// <summary>
	/// This panel is used to display a 2D image <br/>
	/// It allows to pan or zoom inside the displayed image
	/// </summary>
	internal partial class PreviewPanel : System.Windows.Forms.Panel
	{
		private System.Windows.Forms.Form m_Form;
		private readonly App.Ui.ElapsedTimer m_clickTimer;
		private int m_Panning_X;
		private int m_Panning_Y;
		private bool m_FastRendering;
		private bool m_dragged;
		private bool m_frozen;
		private bool m_enable;
		private System.Drawing.Size m_size_orig;
		private int m_old_mouse_pos_X;
		private int m_old_mouse_pos_Y;
		private System.Drawing.Size m_size_integral;
		private ImagePyramid m_renderer;
		private bool m_Drawn_bar;
		private System.Drawing.SolidBrush m_pixelBrush;
		private System.Drawing.SolidBrush m_magnifierBackBrush;
		private System.Drawing.Font m_textFont;
		private System.Drawing.SolidBrush m_textBrush;
		private System.Drawing.Image m_img_watermark;
		public bool hasBackgroundTexture;
		private System.EventHandler m_fViewMoved;
		private bool m_FitMode;
		private System.EventHandler m_fViewReset;
		private bool m_fZoomEnabled;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parentForm">Reference to the parent form that contains the panel</param>
		public PreviewPanel(System.Windows.Forms.Form parentForm)
		{
			m_clickTimer = new App.Ui.ElapsedTimer();
			// This flag is set only once the last step has succeeded. If anything throws before
			// that, the finally block disposes the half-built panel before the exception leaves
			// the constructor.
			bool constructed = false;
			try
			{
				//the panel is initialized
				ResetView();

				//A reference to the parent form is kept to switch to fast rendering while it is resized
				m_Form = parentForm;
				m_Form.ResizeBegin += new System.EventHandler(Form_ResizeBegin);
				m_Form.ResizeEnd += new System.EventHandler(Form_ResizeEnd);

				// UserPaint with AllPaintingInWmPaint and DoubleBuffer makes every frame come from
				// OnPaint into an off-screen buffer, so the panning redraws on each mouse move do
				// not flicker.
				SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);

				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconResources));

				m_size_orig = Size;

				m_pixelBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
				m_magnifierBackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(192, 0,0,0));
				m_textFont = new System.Drawing.Font("Microsoft Sans Serif", 25.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
				m_textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(190,190,190));
				m_img_watermark = (System.Drawing.Image)(resources.GetObject("Lw"));
				hasBackgroundTexture = MainApplication.GetInstance().AreCommandsEnabled();
				constructed = true;
			}
			finally
			{
				if (! constructed)
				{
					this.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Resets the zoom factor
		/// </summary>
		private void ResetView()
		{
			//the renderer is enabled
			m_enable = true;

			//the full image is displayed
			m_FitMode = true;
			//the current coordinates are reinitialized
			CenterViewAt(this.Width / 2, this.Height / 2);

			//this panel can't be zoomed
			m_fZoomEnabled = false;

			//notify the reset
			RaiseViewReset();

			//no pixel magnifier
			m_frozen = false;

			//the rendering mode is set to normal definition
			m_FastRendering = false;

			//no drag
			m_dragged = false;

			m_Drawn_bar = false;
		}


		/// <summary>
		/// Stores the class that computes the images to display. <br/>
		/// This function also notifies the panel to start and update itself.
		/// </summary>
		/// <param name="source">The image source to display</param>
		public void SetImageSource(ImagePyramid source)
		{
			//reinitializes
			ResetView();
			if (!(this.m_enable))
			{
				throw new App.Ui.InvalidOperationError(OloLocalize.Translations.InternalError,"Cannot set renderer when fRenderingEnabled is false.", 109, "XXXOLOdpCOmLAHHVyXIlEDhqlOLOXXX", "Tue Nov  5 16:12:10 2019", "XXXOLOvsHzLWPNcuiccIdAivxhUhDSazXdrSoiUycFShLTflGWYYKWmreqCuAzukJeLfAgihJEchQetqUOJBhYfoVCRSekOLOXXX");
			}
			// The handlers are detached from the previous source before the field is replaced.
			// Otherwise the old source would keep calling into this panel and repainting it for an
			// image that is no longer shown.
			if (m_renderer != null)
			{
				m_renderer.RemoveLoadProgressHandler(0,new App.Ui.VoidCallback(this.OnLoadProgressChanged));
				m_renderer.RemoveRenderProgressHandler(0, new App.Ui.VoidCallback(this.OnRenderProgressChanged));

				m_renderer.SetSizeProvider(1, null);
				m_renderer.RemoveChangedListener(new System.EventHandler(this.OnRendererChanged));
			}

			//stores the image source
			m_renderer = source;

			if (source != null)
			{
				// Level 0 is suspended and level 1 is resumed before the handlers are attached and
				// the base level is invalidated, so the first notifications arrive with the new
				// levels already in place.
				source.SetSuspended(0, true);
				m_renderer.SetSuspended(1, false);

				source.AddLoadProgressHandler(0,new App.Ui.VoidCallback(this.OnLoadProgressChanged));
				source.AddRenderProgressHandler(0,new App.Ui.VoidCallback(this.OnRenderProgressChanged));
				// Level 1 asks this panel for its target size through GetImageSize, so the scaled
				// level always follows the current fitted size.
				source.SetSizeProvider(1, new PyramidLevel.SizeProvider(GetImageSize));
				m_renderer.AddChangedListener(new System.EventHandler(this.OnRendererChanged));
				source.InvalidateBaseLevel();
			}


			//updates
			Invalidate();
		}

		/// <summary>
		/// Upscales/Downscales the images to fit the panel size <br/>
		/// N.B  This function must be called when the image is modified
		/// </summary>
		public void RefreshView()
		{
			//reinitializes
			ResetView();
			Invalidate();
		}

		/// <summary>
		/// Function that is called by the image source when the load progress changes
		/// </summary>
		private void OnLoadProgressChanged()
		{
			if (m_enable)
			{
				ImagePyramid renderer = m_renderer;
				if (renderer != null)
				{
					// The display size is recomputed only when level 0 is in neither of these two
					// states. In those states the paint path shows text instead of the image.
					if (renderer.GetState(0) != LevelState.Value3 && m_renderer.GetState(0) != LevelState.Value2)
					{
						ComputeDisplaySize();
					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Function that is called by the image source when the render progress changes
		/// </summary>
		private void OnRenderProgressChanged()
		{
			if (m_enable)
			{
				ImagePyramid renderer = m_renderer;
				if (renderer != null)
				{
					// A change of render progress needs a repaint only in these two states, which are
					// the ones the zoom branch of OnPaint draws or reports.
					if (renderer.GetState(0) == default(LevelState) || m_renderer.GetState(0) == LevelState.Value4)
					{
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Function that is called by the image source to request a repaint
		/// </summary>
		private void OnRendererChanged(object sender, System.EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Main function to display the image <br/>
		/// The stored image is drawn inside this override with 2 different manners
		///  - with the entire image and scaled ratio
		///  - with specific zoomed region
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (!m_enable)
			{
				DrawCenteredText(e, OloLocalize.Translations.@_("Busy..."));
			}
			else if (m_renderer == null)
			{
				base.OnPaint(e);
			}
			else if (m_renderer.GetState(0) != LevelState.Value3 && m_renderer.GetState(1) != LevelState.Value3)
			{
				//if the image is ready
				if (m_renderer.GetState(0) != LevelState.Value2 && !(m_renderer.GetLoadProgress(0) < 1f))
				{
					//if we are in full view mode
					if (this.m_FitMode)
					{
						ComputeDisplaySize();
						//the scaled level is loaded
						m_renderer.LoadLevel(1);

						if (m_renderer.GetState(1) == LevelState.Value4)
						{
							DrawOutOfMemory(e);
						}
						else
						{
							//rescaled image
							System.Drawing.Bitmap bitmap_temp = App.Color.BitmapConverter.ToBitmap(m_renderer.GetRenderedImage(1));

							// During a form resize the scaled level is not rebuilt. The old bitmap
							// is stretched into m_size_integral, which is cheaper, and the
							// magnifier is skipped.
							if (m_FastRendering)
							{
								e.Graphics.DrawImage(bitmap_temp, (Width - m_size_integral.Width) / 2, (Height - m_size_integral.Height) / 2, this.m_size_integral.Width, this.m_size_integral.Height);
								DrawTexture(e,(Width - m_size_integral.Width) / 2, (Height - m_size_integral.Height) / 2, this.m_size_integral.Width, this.m_size_integral.Height);
							}
							else
							{
								// The bitmap is centred using its own size, the fitted size that
								// the magnifier's fit-mode mapping assumes.
								e.Graphics.DrawImage(bitmap_temp, (Width - bitmap_temp.Size.Width) / 2, (Height - bitmap_temp.Size.Height) / 2);
								DrawTexture(e,(Width - bitmap_temp.Size.Width) / 2, (Height - bitmap_temp.Size.Height) / 2, bitmap_temp.Size.Width, bitmap_temp.Size.Height);
								DrawMagnifier(e,bitmap_temp);
							}
							if(bitmap_temp!=null)
								bitmap_temp.Dispose();
						}

					}
					else
					{
						//we are in zoom mode
						if (m_renderer.GetState(0) == default(LevelState) && !m_dragged)
						{
							if (m_renderer.GetState(0) == default(LevelState))
							{
								//zoom on the full size image
								System.Drawing.Bitmap bmp_temp = App.Color.BitmapConverter.ToBitmap(m_renderer.GetRenderedImage(0));
								// int_X is where the visible area starts inside the full image.
								// For example, with Width 800, bitmap width 2000 and no pan, int_X
								// = 0 - (800 - 2000) / 2 = 600.
								int int_X = -m_Panning_X - (this.Width - bmp_temp.Size.Width) / 2;
								int int_Y = -m_Panning_Y - (this.Height - bmp_temp.Size.Height) / 2;
								int int_Panel_X;
								int int_Panel_Y;
								if (int_X > 0)
								{
									int_Panel_X = 0;
								}
								else
								{
									int_Panel_X = -int_X;
								}
								if (int_Y > 0)
								{
									int_Panel_Y = 0;
								}
								else
								{
									int_Panel_Y = -int_Y;
								}
								// int_Bitmap_* is the offset into the bitmap, and int_Panel_* is the
								// position on the panel where the drawing starts. Each pair is
								// clamped at 0 from opposite sides of the sign of int_X.
								int int_Bitmap_X = int_X < 0 ? 0 : int_X;
								int int_Bitmap_Y = int_Y < 0 ? 0 : int_Y;
								int int_Width;
								// The drawn width is the smaller of what remains in the bitmap and
								// what remains on the panel. In the example above it is min(2000 -
								// 600, 800 - 0) = 800.
								if (bmp_temp.Width - int_Bitmap_X > this.Width - int_Panel_X)
								{
									int_Width = this.Width - int_Panel_X;
								}
								else
								{
									int_Width = bmp_temp.Width - int_Bitmap_X;
								}
								int int_Heigth;
								if (bmp_temp.Height - int_Bitmap_Y > this.Height - int_Panel_Y)
								{
									int_Heigth = this.Height - int_Panel_Y;
								}
								else
								{
									int_Heigth = bmp_temp.Height - int_Bitmap_Y;
								}

								// When the image has been panned entirely out of view, the width
								// or height becomes zero or negative and nothing is drawn.
								if (int_Bitmap_X < bmp_temp.Width && int_Bitmap_Y < bmp_temp.Height && int_Width > 0 && int_Heigth > 0)
								{
									System.Drawing.Rectangle sourceRect = new System.Drawing.Rectangle(int_Bitmap_X, int_Bitmap_Y, int_Width, int_Heigth);

									e.Graphics.DrawImage(bmp_temp, int_Panel_X, int_Panel_Y, sourceRect, System.Drawing.GraphicsUnit.Pixel);
									DrawTexture(e,int_Panel_X, int_Panel_Y, int_Width, int_Heigth);
								}

								DrawMagnifier(e,bmp_temp);
								if(bmp_temp!=null)
									bmp_temp.Dispose();
							}
							else if (m_renderer.GetState(0) == LevelState.Value4)
							{
								DrawOutOfMemory(e);
							}
						}
						else
						{
							if (m_renderer.GetState(0) == LevelState.Value1)
							{
								m_renderer.LoadLevel(0);
							}

							//the scaled level is loaded
							m_renderer.LoadLevel(1);

							if (m_renderer.GetState(1) == LevelState.Value4)
							{
								DrawOutOfMemory(e);
							}
							else
							{
								//zoom on a scaled image of small size
								System.Drawing.Bitmap bmp_temp = App.Color.BitmapConverter.ToBitmap(m_renderer.GetRenderedImage(1));

								System.Drawing.Size currentSize = m_renderer.GetSize(0);
								// Nearest neighbour keeps the enlarged small level blocky rather
								// than blurred, so individual pixels stay distinguishable while
								// zoomed.
								e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
								e.Graphics.DrawImage(bmp_temp, (this.Width - currentSize.Width) / 2 + m_Panning_X, (this.Height - currentSize.Height) / 2 + m_Panning_Y, currentSize.Width, currentSize.Height);
								DrawTexture(e, (Width - currentSize.Width) / 2 + m_Panning_X, (Height - currentSize.Height) / 2 + m_Panning_Y, currentSize.Width, currentSize.Height);
								DrawMagnifier(e,bmp_temp);


								//Display of a representation of the complete image
								if (m_dragged)
								{
									// The thumbnail is one fifth of the fitted size and sits 5 px
									// from the left and bottom edges.
									int offsety = -5 - m_size_integral.Height / 5;
									e.Graphics.DrawImage(bmp_temp, 5, this.Height + offsety, m_size_integral.Width / 5, m_size_integral.Height / 5);
									// ratio_zoom is the number of full-size pixels per thumbnail
									// pixel. For example, full width 4000 and fitted width 800
									// give 4000 * 5 / 800 = 25.
									int ratio_zoom = currentSize.Width * 5 / m_size_integral.Width;
									// The red rectangle is the visible panel area converted to
									// thumbnail pixels. It is then clipped to the thumbnail so it
									// never runs outside it.
									int pos_rec_st_x = -(((this.Width - currentSize.Width) / 2 + m_Panning_X) / ratio_zoom);
									int pos_rec_st_y = -(((this.Height - currentSize.Height) / 2 + m_Panning_Y) / ratio_zoom);
									int pos_rec_end_x = this.Width / ratio_zoom + pos_rec_st_x;
									int pos_rec_end_y = this.Height / ratio_zoom + pos_rec_st_y;
									pos_rec_st_x = pos_rec_st_x < 0 ? 0 : pos_rec_st_x;
									pos_rec_st_y = pos_rec_st_y < 0 ? 0 : pos_rec_st_y;
									if (pos_rec_end_x > m_size_integral.Width / 5)
										pos_rec_end_x = m_size_integral.Width / 5;
									if (pos_rec_end_y > m_size_integral.Height / 5)
										pos_rec_end_y = m_size_integral.Height / 5;

									// The top of the rectangle is measured from the thumbnail's
									// top edge, which lies Height / 5 + 5 above the bottom of the
									// panel.
									offsety = pos_rec_st_y - m_size_integral.Height / 5 - 5;
									e.Graphics.DrawRectangle(System.Drawing.Pens.Red, pos_rec_st_x + 5, this.Height + offsety, pos_rec_end_x - pos_rec_st_x, pos_rec_end_y - pos_rec_st_y);
								}
								else
								{
									if (m_renderer.GetState(0) == LevelState.Value4)
									{
										DrawBottomText(e, OloLocalize.Translations.@_("Out of Memory"));
									}
									else
									{
										DrawBottomText(e, OloLocalize.Translations.@_("Updating..."));
									}
								}
								if(bmp_temp!=null)
									bmp_temp.Dispose();
							}
						}
					}
				}
				else
				{
					string text_display = m_renderer.GetLabel(0) + "\n " + m_renderer.GetLoadProgress(0).ToString("P0");
					DrawCenteredText(e, text_display);
				}
			}
		}

		/// <summary>
		/// Functions called when the panel is resize
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			ComputeDisplaySize();
			Invalidate();
		}

		/// <summary>
		/// Handle a button mouse down to change the zoom factor
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left && m_enable)
			{
				ImagePyramid renderer = m_renderer;
				if (renderer != null)
				{
					if (renderer.GetState(0) != LevelState.Value2)
					{
						if (!m_frozen)
						{

							//it is stored to check if it a single or a mouse double click
							m_clickTimer.Reset();

							//if the full image is displayed
							if (m_FitMode)
							{
								//if zooming is allowed
								if (m_fZoomEnabled)
								{
									//zoom enabled
									m_FitMode = false;
									//rezoom on the selected point
									CenterViewAt(e.X, e.Y);
								}
							}
							else
							{
								m_clickTimer.Start();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle a button mouse up  to change the zoom factor
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if (m_enable)
			{
				ImagePyramid renderer = m_renderer;
				if (renderer != null)
				{
					if (renderer.GetState(0) != LevelState.Value2)
					{
						//if the double click time has not elapsed
						long elapsed = m_clickTimer.GetElapsedMilliseconds();
						// A press and release between 1 and 299 ms apart is taken as the double
						// click that returns to the fitted view. This does not happen while the
						// magnifier is on.
						if (elapsed >= 1L && elapsed <= 299L && (!m_frozen))
						{
							//double click -> restore normal size
							m_FitMode = true;
							CenterViewAt(e.X, e.Y);
						}
						//end of drag operation
						m_dragged = false;
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Allows to move around inside the zoomed image
		/// </summary>
		/// <param name="mea"></param>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs mea)
		{
			if (m_enable)
			{
				ImagePyramid renderer = m_renderer;
				if (renderer != null)
				{
					if (renderer.GetState(0) != LevelState.Value2)
					{
						//if the button is pressed
						if (mea.Button == System.Windows.Forms.MouseButtons.Left && !m_FitMode && (!m_frozen))
						{
							//such operation are avaible only if zoom is activated
							m_dragged = true;
							m_clickTimer.GetElapsedMilliseconds();
							m_clickTimer.Reset();
							//the panning is moved by the mouse offset since the last move
							m_Panning_X = mea.X + (m_Panning_X - m_old_mouse_pos_X);
							m_Panning_Y = mea.Y + (m_Panning_Y - m_old_mouse_pos_Y);


							System.Drawing.Size currentSize = m_renderer.GetSize(0);
							int int_X = (this.Width - currentSize.Width) / 2 + m_Panning_X;
							int int_Y = (this.Height - currentSize.Height) / 2 + m_Panning_Y;
							int int_Width = currentSize.Width + int_X;
							int int_Height = currentSize.Height + int_Y;
							// The pan is clamped so the image always covers the panel centre. The
							// left and top edges may not pass Width / 2 and Height / 2, and the
							// right and bottom edges may not fall short of them.
							if (int_X > this.Width / 2)
								m_Panning_X = this.Width / 2 - int_X + m_Panning_X;
							if (int_Y > this.Height / 2)
								m_Panning_Y = this.Height / 2 - int_Y + m_Panning_Y;
							if (int_Width < this.Width / 2)
								m_Panning_X = this.Width / 2 - int_Width + m_Panning_X;
							if (int_Height < this.Height / 2)
								m_Panning_Y = this.Height / 2 - int_Height + m_Panning_Y;

							Invalidate();
						}
						//refresh to update the pixel magnifier
						if (m_frozen)
						{
							Invalidate();
						}
						//the old mouse position is stored
						m_old_mouse_pos_X = mea.X;
						// This position is stored even when no button is pressed, so the first
						// drag step measures from the last hover position and not from an old one.
						m_old_mouse_pos_Y = mea.Y;
						base.OnMouseMove(mea);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the panel when the mouse leaves it
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave(System.EventArgs e)
		{
			if (m_frozen)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Internal function
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Form_ResizeBegin(object sender, System.EventArgs e)
		{
			m_FastRendering = true;
			// The size at the start of the resize is kept. m_FastRendering stays on until
			// ResizeEnd, when the fitted size is recomputed.
			m_size_orig = this.Size;
		}

		/// <summary>
		/// Internal function
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Form_ResizeEnd(object sender, System.EventArgs e)
		{
			m_FastRendering = false;
			ComputeDisplaySize();
			Invalidate();
		}

		/// <summary>
		/// Enables or disables the pixel magnifier; panning and zooming are blocked while it is on
		/// </summary>
		public void SetFrozen(bool value)
		{
			if (m_frozen != value)
			{
				m_frozen = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Function drawing the out of memory message
		/// </summary>
		/// <param name="e"></param>
		private void DrawOutOfMemory(System.Windows.Forms.PaintEventArgs e)
		{
			string display_string = OloLocalize.Translations.@_("Out of Memory") + System.Environment.NewLine;
			display_string += OloLocalize.Translations.@_("Rendering aborted");
			DrawCenteredText(e, display_string);
		}

		/// <summary>
		/// Function drawing a text at the middle of the control
		/// </summary>
		/// <param name="e"></param>
		/// <param name="display_string"></param>
		private void DrawCenteredText(System.Windows.Forms.PaintEventArgs e, string display_string)
		{
			System.Drawing.StringFormat string_format = new System.Drawing.StringFormat();
			string_format.Alignment = System.Drawing.StringAlignment.Center;
			string_format.LineAlignment = System.Drawing.StringAlignment.Center;
			System.Drawing.RectangleF textArea = new System.Drawing.RectangleF(0f, 0f, this.Width, this.Height);
			e.Graphics.DrawString(display_string, m_textFont, m_textBrush, textArea, string_format);
			string_format.Dispose();
		}

		/// <summary>
		/// Function drawing a text at the bottom of the control
		/// </summary>
		/// <param name="e"></param>
		/// <param name="display_string"></param>
		private void DrawBottomText(System.Windows.Forms.PaintEventArgs e, string display_string)
		{
			System.Drawing.StringFormat string_format = new System.Drawing.StringFormat();
			string_format.Alignment = System.Drawing.StringAlignment.Center;
			string_format.LineAlignment = System.Drawing.StringAlignment.Center;
			System.Drawing.RectangleF textArea = new System.Drawing.RectangleF(0f, this.Height - 100f, this.Width, 100f);
			e.Graphics.DrawString(display_string, m_textFont, m_textBrush, textArea, string_format);
			string_format.Dispose();
		}

		/// <summary>
		/// Draws an enlarged view of the pixels around the mouse pointer
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bitmap"></param>
		private void DrawMagnifier(System.Windows.Forms.PaintEventArgs e, System.Drawing.Bitmap bitmap)
		{
			if (m_frozen)
			{
				System.Drawing.Point mouse_position = System.Windows.Forms.Control.MousePosition;
				System.Drawing.Point smallscale_position = PointToClient(mouse_position);
				if (smallscale_position.X >= 0 && smallscale_position.Y >= 0 && smallscale_position.X < this.Width && smallscale_position.Y < this.Height)
				{
					int int_Index_X;
					int int_Index_Y;

					// The fit-mode image is centred and has no pan. In zoom mode the bitmap (the
					// full-size level, or the small level stretched to full size) is mapped with
					// the full-size image offsets and the pan, then scaled to the bitmap.
					if (m_FitMode)
					{
						int int_X = (this.Width - m_size_integral.Width) / 2;
						int_Index_X = smallscale_position.X - int_X;
						int int_Y = (this.Height - m_size_integral.Height) / 2;
						int_Index_Y = smallscale_position.Y - int_Y;
					}
					else
					{
						System.Drawing.Size currentSize = m_renderer.GetSize(0);
						int int_X = (this.Width - currentSize.Width) / 2;
						int_Index_X = (int)System.Math.Floor((double)(smallscale_position.X - int_X - m_Panning_X) * bitmap.Width / currentSize.Width);
						int int_Y = (this.Height - currentSize.Height) / 2;
						int_Index_Y = (int)System.Math.Floor((double)(smallscale_position.Y - int_Y - m_Panning_Y) * bitmap.Height / currentSize.Height);
					}

					if (int_Index_X >= 0 && int_Index_Y >= 0 && int_Index_X < bitmap.Width && int_Index_Y < bitmap.Height)
					{
						System.Drawing.Graphics g = e.Graphics;
						int box_x;
						int box_y;
						// The 80 px box goes 9 px to the right of the cursor when 9 + 80 px fit,
						// otherwise 82 px to the left. Vertically it goes 21 px below the cursor
						// when 21 + 80 px fit, otherwise 82 px above.
						if (smallscale_position.X + 89 <= this.Width)
						{
							box_x = smallscale_position.X + 9;
						}
						else
						{
							box_x = smallscale_position.X - 82;
						}
						if (smallscale_position.Y + 101 <= this.Height)
						{
							box_y = smallscale_position.Y + 21;
						}
						else
						{
							box_y = smallscale_position.Y - 82;
						}


						g.FillRectangle(m_magnifierBackBrush, box_x, box_y, 80, 80);
						int index_y;
						int center_cell_x;
						int center_cell_y;
						// The box shows a 5×5 neighbourhood. Each pixel is a 14 px cell on a 16 px
						// pitch, and the centre cell starts 33 px into the box, so the outer cells
						// span 1 to 79 px. Neighbours outside the bitmap are left dark.
						for (index_y = int_Index_Y - 2; index_y <=  int_Index_Y + 2; index_y++)
						{
							int index_x;
							for (index_x = int_Index_X - 2; index_x <=  int_Index_X + 2; index_x++)
							{
								if (index_x >= 0 && index_y >= 0 && index_x < bitmap.Width && index_y < bitmap.Height)
								{
									System.Drawing.Color color_temp = bitmap.GetPixel(index_x, index_y);
									m_pixelBrush.Color = color_temp;
									g.FillRectangle(m_pixelBrush, box_x + 33 + ((index_x - int_Index_X) * 16), box_y + 33 + (index_y - int_Index_Y) * 16,14,14);
								}
							}
						}
						System.Drawing.Pen pencolor = System.Drawing.Pens.Black;
						center_cell_x = box_x + 33;
						center_cell_y = box_y + 33;
						// The small cross marks the centre of the 14 px cell, which is the pixel
						// under the cursor.
						g.DrawLine(pencolor, center_cell_x + 7, center_cell_y + 6, center_cell_x + 7, center_cell_y + 8);
						g.DrawLine(pencolor, center_cell_x + 6, center_cell_y + 7, center_cell_x + 8, center_cell_y + 7);
					}
				}
			}
		}


		/// <summary>
		/// Fills the given area with the tiled texture
		/// </summary>
		/// <param name="e"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		private void DrawTexture(System.Windows.Forms.PaintEventArgs e, int x, int y, int width, int height)
		{
			if (this.hasBackgroundTexture)
			{
				// The texture brush is created and disposed on each call. It tiles m_img_watermark
				// over exactly the area where the image was drawn.
				using (System.Drawing.TextureBrush textureBrush_temp = new System.Drawing.TextureBrush(this.m_img_watermark, System.Drawing.Drawing2D.WrapMode.Tile))
				{
					e.Graphics.FillRectangle(textureBrush_temp, x, y, width, height);
				}
			}

		}

		/// <summary>
		/// Function to use to retrieve RGB of an image point displayed in the panel
		/// </summary>
		/// <param name="screenX"></param>
		/// <param name="screenY"></param>
		/// <param name="red"></param>
		/// <param name="green"></param>
		/// <param name="blue"></param>
		/// <returns></returns>
		public unsafe bool TryGetSourcePointUnsafe(int screenX, int screenY, float* red, float* green, float* blue)
		{
			if (!m_enable)
			{
				return false;
			}
			ImagePyramid renderer = m_renderer;
			if (renderer == null)
			{
				return false;
			}
			if (renderer.GetState(0) == LevelState.Value2)
			{
				return false;
			}
			// These are the same offsets that OnPaint uses for drawing, so the point that is read
			// is the one shown under the screen position. Fit mode reads level 1, and zoom mode
			// reads level 0 with the pan applied.
			if (m_FitMode)
			{
				int int_X = screenX - (this.Width - m_size_integral.Width) / 2;
				int int_Y = screenY - (this.Height - m_size_integral.Height) / 2;
				return m_renderer.TryReadPixels(1, int_X, int_Y, red, green, blue);
			}
			else
			{
				System.Drawing.Size currentSize = m_renderer.GetSize(0);
				int int_X = screenX - (this.Width - currentSize.Width) / 2 - m_Panning_X;
				int int_Y = screenY - (this.Height - currentSize.Height) / 2 - m_Panning_Y;
				return m_renderer.TryReadPixels(0, int_X, int_Y, red, green, blue);
			}
		}

		/// <summary>
		/// Function to use to retrieve the chromaticity of an image point displayed in the panel
		/// </summary>
		/// <param name="screenX"></param>
		/// <param name="screenY"></param>
		/// <param name="chromaX"></param>
		/// <param name="chromaY"></param>
		/// <returns></returns>
		public bool TryGetChromaticity(int screenX, int screenY, ref float chromaX, ref float chromaY)
		{
			if (!m_enable)
			{
				return false;
			}
			ImagePyramid renderer = m_renderer;
			if (renderer == null)
			{
				return false;
			}
			if (renderer.GetState(0) == LevelState.Value2)
			{
				return false;
			}
			if (m_FitMode)
			{
				int int_X = screenX - (this.Width - m_size_integral.Width) / 2;
				int int_Y = screenY - (this.Height - m_size_integral.Height) / 2;
				return m_renderer.TryReadChromaticity(1, int_X, int_Y, ref chromaX, ref chromaY);
			}
			else
			{
				System.Drawing.Size currentSize = m_renderer.GetSize(0);
				int int_X = screenX - (this.Width - currentSize.Width) / 2 - m_Panning_X;
				int int_Y = screenY - (this.Height - currentSize.Height) / 2 - m_Panning_Y;
				return m_renderer.TryReadChromaticity(0, int_X, int_Y, ref chromaX, ref chromaY);
			}
		}

		/// <summary>
		/// Return the size of the images being currently displayed
		/// </summary>
		/// <returns></returns>
		public System.Drawing.Size GetImageSize()
		{
			// The size is recomputed on each call because level 1 uses this method as its size
			// provider and must see the current panel size.
			ComputeDisplaySize();
			return this.m_size_integral;
		}

		/// <summary>
		/// Computes the size that fits the whole image in the panel (never enlarged) and whether
		/// zooming to full size shows more; a change of the latter is notified as a view reset
		/// </summary>
		private void ComputeDisplaySize()
		{
			System.Drawing.Size full = m_renderer != null ? m_renderer.GetSize(0) : System.Drawing.Size.Empty;
			bool zoomEnabled = false;
			if (full.Width > 0 && full.Height > 0 && this.Width > 0 && this.Height > 0)
			{
				double ratio = System.Math.Min(1.0, System.Math.Min((double)this.Width / full.Width, (double)this.Height / full.Height));
				m_size_integral = new System.Drawing.Size(System.Math.Max(1, (int)(full.Width * ratio)), System.Math.Max(1, (int)(full.Height * ratio)));
				zoomEnabled = ratio < 1.0;
			}
			else
			{
				m_size_integral = System.Drawing.Size.Empty;
			}
			if (zoomEnabled != m_fZoomEnabled)
			{
				m_fZoomEnabled = zoomEnabled;
				RaiseViewReset();
			}
		}

		/// <summary>
		/// Allows to display or not the image in the panel
		/// </summary>
		public bool RenderingEnabled
		{
			set
			{

				// Only enabling causes a repaint. Disabling takes effect on the next paint, which
				// then shows the busy text.
				if (value != this.m_enable)
				{
					m_enable = value;
					if (value)
					{
						this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Raised when the view is moved
		/// </summary>
		public event System.EventHandler ViewMoved
		{
			// Synchronized add and remove lock on the instance, so concurrent subscribers do not
			// lose each other's delegates.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_fViewMoved = (System.EventHandler)System.Delegate.Combine(m_fViewMoved, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_fViewMoved = (System.EventHandler)System.Delegate.Remove(m_fViewMoved, value);
			}
		}

		/// <summary>
		/// Internal event 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnViewMoved(object sender, System.EventArgs e)
		{
			if (m_fViewMoved != null)
			{
				m_fViewMoved(sender, e);
			}
		}

		/// <summary>
		/// Centers the zoomed view on the selected image area
		/// </summary>
		/// <param name="int_X"></param>
		/// <param name="int_Y"></param>
		protected void CenterViewAt(int int_X, int int_Y)
		{

			if (!m_FitMode)
			{
				if (!(this.m_fZoomEnabled))
				{
					throw new App.Ui.InvalidOperationError(OloLocalize.Translations.InternalError,"Cannot set fFullViewMode to false when Zooming is disabled", 925, "XXXOLOdpCOmLAHHVyXIlEDhqlOLOXXX", "Tue Nov  5 16:12:10 2019", "XXXOLOzQgngIvSBtacAxRlFattpQTdhMsxQowiACaaJnpEzgpjpEwEdadfXKHisWKsDbzPYpPuiOLOXXX");
				}

				//Translation and offset computing

				int int_X_Translation = int_X - (this.Width - m_size_integral.Width) / 2;
				int int_Y_Translation = int_Y - (this.Height - m_size_integral.Height) / 2;

				int int_ZoomFactor_width = m_renderer.GetSize(0).Width;
				System.Drawing.Size size = m_renderer.GetSize(0);
				int int_ZoomFactor_height = size.Height;

				double imageLeft = (double)(float)int_X - (double)(float)(int_ZoomFactor_width * int_X_Translation) / (double)(float)m_size_integral.Width;
				m_Panning_X = (int)(imageLeft - ((Width - int_ZoomFactor_width) / 2));

				double imageTop = (double)(float)int_Y - (double)(float)(int_ZoomFactor_height * int_Y_Translation) / (double)(float)m_size_integral.Height;
				m_Panning_Y = (int)(imageTop - ((Height - int_ZoomFactor_height) / 2));

			}
			//updates
			Invalidate();
			//notify a change
			OnViewMoved(this, new System.EventArgs());
		}

		/// <summary>
		/// Return whether the full image is displayed
		/// </summary>
		public bool FullViewMode
		{
			get
			{
				return m_FitMode;
			}
			set
			{

				if (value != this.m_FitMode)
				{
					m_FitMode = value;
					// Switching to zoom mode goes through CenterViewAt, which throws when zooming
					// is disabled. By then m_FitMode has already been changed.
					CenterViewAt(Width / 2, Height / 2);
				}
			}
		}
		/// <summary>
		/// Raised when the view is reset
		/// </summary>
		public event System.EventHandler ViewReset
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_fViewReset = (System.EventHandler)System.Delegate.Combine(m_fViewReset, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_fViewReset = (System.EventHandler)System.Delegate.Remove(m_fViewReset, value);
			}
		}

		/// <summary>
		/// Internal function
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnViewReset(object sender, System.EventArgs e)
		{
			if (m_fViewReset != null)
			{
				m_fViewReset(sender, e);
			}
		}

		/// <summary>
		/// Internal function
		/// </summary>
		protected void RaiseViewReset()
		{
			//notify a reset
			OnViewReset(this, new System.EventArgs());
		}
		/// <summary>
		/// Return whether the zoom is enabled
		/// </summary>
		public bool ZoomEnabled
		{
			get
			{
				return m_fZoomEnabled;
			}
		}
	}
}
