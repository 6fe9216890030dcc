using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

using PostProcess;

namespace FlamingoNXtNet.RDK
{
  /// <summary>
  /// A RDKImage class contains a bitmap and it advanced properties like
  /// distance and object read channel.
  /// </summary>
  public class RDKImage : IDisposable
  {
    #region nested classes and enums
    /// <summary>
    /// An enum describing the type of buffer.
    /// </summary>
    public enum BufferType : int
    {
      /// <summary>
      /// Red and the other colour members are listed in the order red, blue, green. Code compares
      /// these members by name, not by number.
      /// </summary>
      red,
      blue,
      green,
      alpha,

      luminance_red,
      luminance_green,
      luminance_blue,

      background_luminance_red,
      background_luminance_green,
      background_luminance_blue,

      distance,
      material,

      wireframe,
      object_ids,

      unknown,
    }
    #endregion
    #region members
    // Flamingo-specific objects.
    protected CFlamingoNXtArView m_View;
    protected CFlamingoNXtRenderViewWnd m_ViewWnd = null;
    protected CFlamingoNXtRhinoSdkRenderParams m_RenderParams;

    // bitmap and alpha values.
    protected Bitmap m_Bitmap = null;

    // data uncluding info lock the data.
    protected System.Drawing.Imaging.BitmapData m_BitmapData = null;
    /// <summary>
    /// Points into the locked bitmap memory only while m_BitmapData is set. UnlockBits clears both.
    /// </summary>
    protected unsafe byte* m_pLockBits = null;

    // Histogram requested by the user.
    protected long[] m_Histogram = new long[256];
    #endregion
    #region constructors
    /// <summary>
    /// Constructs a new Image for rhino to display.
    /// </summary>
    /// <param name="view">The view the bitmap is made from.</param>
    /// <param name="view_wnd">The render window of the view.</param>
    /// <param name="render_params"></param>
    /// <param name="bIcludeAlphaChannel">true to include the alpha channel in the bitmap.</param>
    public RDKImage(CFlamingoNXtArView view,
                    CFlamingoNXtRenderViewWnd view_wnd,
                    CFlamingoNXtRhinoSdkRenderParams render_params,
                    bool bIcludeAlphaChannel)
    {
      if (view == null)
        throw new System.ArgumentNullException("view");
      if (render_params == null)
        throw new System.ArgumentNullException("render_params");
      
      m_View = view;
      m_ViewWnd = view_wnd;
      m_RenderParams = render_params;
      // The native view fills m_Histogram along with building the bitmap, so the array must
      // already hold 256 entries.
      m_Bitmap = view.MakeBitmapEx(bIcludeAlphaChannel, ref m_Histogram);
      // Listeners are notified only after the bitmap exists.
      render_params.InvokeImageCreated(this, EventArgs.Empty);
    }
    #endregion

    /// <summary>
    /// Gives up ownership. After this the caller must dispose the bitmap, and Width and Height
    /// report 0.
    /// </summary>
    public Bitmap Detach()
    {
      Bitmap bitmap = m_Bitmap;
      m_Bitmap = null;
      return bitmap;
    }

    /// <summary>
    /// Takes ownership of the new bitmap and disposes the previous one. Passing the bitmap already
    /// held would dispose it.
    /// </summary>
    public void Attach(Bitmap bitmap)
    {
      if (m_Bitmap != null)
        m_Bitmap.Dispose();
      m_Bitmap = bitmap;
    }


    public CFlamingoNXtArView FlamingoView
    {
      get { return m_View; }
    }

    public CFlamingoNXtRenderViewWnd FlamingoViewWnd
    {
      get{ return m_ViewWnd; }
    }

    public CFlamingoNXtRhinoSdkRenderParams RenderParams
    {
      get { return m_RenderParams; }
    }

    /// <summary>
    /// Used only by Clone, so the view, window and render parameters start out null until CopyFrom.
    /// </summary>
    private RDKImage()
    {
    }

    #region user input


    /// <summary>
    /// Allow the user to pick a point on the current image.
    /// </summary>
    /// <param name="parent">A parent for the dialog control</param>
    /// <param name="result">The point ont the image in image space</param>
    /// <param name="prompt">The prompt displayed on the dialog.</param>
    /// <param name="cursor">The special cursor for the wandow.</param>
    /// <returns>Abort if there is no render display to pick on.</returns>
    ///
    public DialogResult PickPointOnImage(Control parent,
                                  out PointF result,
                                  string prompt,
                                  Cursor cursor)
    {
        // Abort with an empty point when no render display is attached.
        if (FlamingoViewWnd != null && FlamingoViewWnd.RenderDisplay != null)
        {
            return FlamingoViewWnd.RenderDisplay.PickPointOnImage(parent, out result, prompt, cursor);
        }
        result = PointF.Empty;
        return DialogResult.Abort;
    }

    public DialogResult PickRectangleOnImage(Control parent,
                                               out Rectangle pickedWindowRectangle,
                                               out PointF pointOnImage1,
                                               out PointF pointOnImage2,
                                               string prompt,
                                               Cursor cursor)
    {
        if (FlamingoViewWnd != null && FlamingoViewWnd.RenderDisplay != null)
        {
            return FlamingoViewWnd.RenderDisplay.PickRectangleOnImage(parent, out pickedWindowRectangle, out pointOnImage1, out pointOnImage2, prompt, cursor);
        }
        pickedWindowRectangle = Rectangle.Empty;
        pointOnImage1 = PointF.Empty;
        pointOnImage2 = PointF.Empty;
        return DialogResult.Abort;
    }

    #endregion

    /// <summary>
    /// Clone and replicate this Image.
    /// </summary>
    /// <returns>New image is success; othrewise null.</returns>
    public RDKImage Clone()
    {
      // Only the bitmap, the view and the render parameters are copied. The render window of the
      // clone stays null.
      RDKImage newImage = null;

      try
      {
        newImage = new RDKImage();
        newImage.CopyFrom(this);
      }
      catch { newImage = null; } // do not react or print message; just return null;

      return newImage;
    }

    public void CopyFrom(RDKImage src)
    {
      if ((null != src) && (src != this))
      {
        // The source bitmap is deep-copied, so the two images can be disposed independently.
        if (null != m_Bitmap) m_Bitmap.Dispose();
        m_Bitmap = null;

        if (null != src.m_Bitmap)
          m_Bitmap = src.m_Bitmap.Clone(new Rectangle(0, 0, src.m_Bitmap.Width, src.m_Bitmap.Height),
                                        src.m_Bitmap.PixelFormat);

        m_View = src.m_View;
        m_RenderParams = src.m_RenderParams;
      }
    }

    #region dispose methods

    /// <summary>
    /// Releases the bitmap and the reference to the view.
    /// </summary>
    public void Dispose()
    {
        try
        {
            if (null != m_Bitmap)
            {
                // Bits must be unlocked before the bitmap is disposed.
                this.UnlockBits();
                m_Bitmap.Dispose();
            }
        }
        catch (Exception ex)
        {
            Util.PrintExceptionMessage(ex);
        }

        m_Bitmap = null;
        m_View = null;
    }
    #endregion
    #region image attribute methods and properties
    /// <summary>
    /// Read (again) the pixels from the frame buffers and create the image.
    /// </summary>
    /// <returns>true if the view is valid, false otherwise.</returns>
    public bool Reset()
    {
      System.Diagnostics.Debug.Assert(Width > 0);
      System.Diagnostics.Debug.Assert(Height > 0);

      // The bitmap and histogram are refilled in place. The reset event fires only on success.
      bool bSuccess = m_View.PopulateBitmapEx( ref m_Bitmap, ref m_Histogram );
      if (bSuccess && null != RenderParams)
        RenderParams.InvokeImageReset(this, EventArgs.Empty);
      return bSuccess;
    }


    /// <summary>
    /// The size of the image.
    /// </summary>
    public Size Size
    {
      get { if (null != m_Bitmap) return m_Bitmap.Size;
            return Size.Empty; }
    }

    /// <summary>
    /// The width of the image.
    /// </summary>
    public int Width
    {
      get { if (null != m_Bitmap) return m_Bitmap.Width;
            return 0; }
    }

    /// <summary>
    /// The height of the image.
    /// </summary>
    public int Height
    {
      get { if (null != m_Bitmap) return m_Bitmap.Height;
            return 0; }
    }

    public unsafe bool BitsLocked
    {
      get
      {
        // Both fields must be set. UnlockBits clears them together.
        return (m_BitmapData != null && m_pLockBits != null);
      }
    }

    /// <summary>
    /// Locks the whole bitmap for read and write in its own pixel format. A second call while the
    /// bits are locked returns the same pointer without locking again.
    /// </summary>
    public unsafe byte*/*BYTE**/ LockBits()
    {
      if (!this.BitsLocked && m_Bitmap != null)
      {
        Size size = Bitmap.Size;
      
        // Lock the bits.
        m_BitmapData = Bitmap.LockBits(new Rectangle(0, 0, size.Width, size.Height),
                                       System.Drawing.Imaging.ImageLockMode.ReadWrite,
                                       Bitmap.PixelFormat);
        if (m_BitmapData != null)
          m_pLockBits = (byte*)m_BitmapData.Scan0;
      }

      return m_pLockBits;
    }

    public unsafe void UnlockBits()
    {
      if (null != m_BitmapData && null != this.Bitmap)
        this.Bitmap.UnlockBits(m_BitmapData);

      m_BitmapData = null;
      m_pLockBits = null;
    }

    /// <summary>
    /// The length (in bytes) of each raw scan line in the data.
    /// </summary>
    public int LineLength
    {
      get
      {
        if (m_BitmapData != null)
        {
          int stride = m_BitmapData.Stride;
          // The absolute stride is returned. Row order is reported separately by Inverted.
          return ((stride >= 0) ? stride : -stride);
        }

        // ASSERT0, function called too early.
        return 0;
      }
    }

    public int BitsPerPixel
    {
      get
      {
        if (Bitmap != null)
        {
          switch (Bitmap.PixelFormat)
          {
          case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
            return 24;

          case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
          case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
          case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
            return 32;

            // We don't support those.
          case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
          case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
          case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
          case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
          case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
          case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
          case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
          case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
          case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
          case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
          case System.Drawing.Imaging.PixelFormat.Canonical:
          case System.Drawing.Imaging.PixelFormat.Extended:
          case System.Drawing.Imaging.PixelFormat.Gdi:
          case System.Drawing.Imaging.PixelFormat.Indexed:
          case System.Drawing.Imaging.PixelFormat.Max:
          case System.Drawing.Imaging.PixelFormat.PAlpha:
          case System.Drawing.Imaging.PixelFormat.Undefined:
          default:
            break;
          }
        }

        // ASSERT0, function called too early or bitmap is in a wrong format.
        return 0;
      }
    }

    public bool Inverted
    {
      get
      {
        // True when nothing is locked or the stride is negative. GetImagePixel uses this to choose
        // between top-down and bottom-up row numbering.
        return (m_BitmapData == null || m_BitmapData.Stride < 0);
      }
    }
    #endregion

    #region These functions are always expected by RDK for RDKImages.
    /// <summary>
    /// Not used but required by interface.
    /// </summary>
    public bool IsProcessInterrupted
    {
      get { return false; }
    }

    /// <summary>
    /// Not used but required by interface.
    /// </summary>
    /// <param name="sPlugIn"></param>
    public void OnProcessImageBegin(string sPlugIn)
    {
    }

    /// <summary>
    /// Not used but required by interface.
    /// </summary>
    /// <param name="sPlugIn"></param>
    /// <param name="fProgress"></param>
    public void OnProcessImageProgress(string sPlugIn, float fProgress)
    {
    }

    /// <summary>
    /// Not used but required by interface.
    /// </summary>
    /// <param name="sPlugIn"></param>
    public void OnProcessImageEnd(string sPlugIn)
    {
    }

    #endregion

    #region pixel values
    /// <summary>
    /// Converts a pre-defined RDK channel guid to an internal enumeration identifying the buffer type.
    /// </summary>
    /// <param name="uuid">A preset GUID for RDK get pixel</param>
    /// <returns>A buffer type enum</returns>
    public BufferType GetBufferTypeFromGUID(Guid uuid)
    {
      if (uuid == IRhRdkRenderWindow.Channel.Red)
        return BufferType.red;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.Green))
        return BufferType.green;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.Blue))
        return BufferType.blue;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.LuminanceRed))
        return BufferType.luminance_red;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.LuminanceBlue))
        return BufferType.luminance_blue;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.LuminanceGreen))
        return BufferType.luminance_green;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.BackgroundLuminanceRed))
        return BufferType.background_luminance_red;
 
      if(uuid.Equals(IRhRdkRenderWindow.Channel.BackgroundLuminanceGreen))
        return BufferType.background_luminance_green;

      if (uuid.Equals(IRhRdkRenderWindow.Channel.BackgroundLuminanceBlue))
        return BufferType.background_luminance_blue;

      if (uuid.Equals(PostProcessPlugIn.PPID_DISTANCE_FROM_CAMERA))
        return BufferType.distance;

      if (uuid.Equals( (PostProcessPlugIn.PPID_ALPHA_TRANSPARENCY)))
        return BufferType.alpha;

      if (uuid.Equals(PostProcessPlugIn.PPID_MATERIAL_IDS))
        return BufferType.material;

      if (uuid.Equals(PostProcessPlugIn.PPID_WIREFRAME))
        return BufferType.wireframe;

      if (uuid.Equals(PostProcessPlugIn.PPID_OBJECT_IDS))
        return BufferType.object_ids;
      return BufferType.unknown;
    }

    /// <summary>
    /// Returns a default colour for coordinates outside the image or for bitmaps with fewer than 3
    /// bytes per pixel.
    /// </summary>
    public ArNxtToolkit.ArNxtColor GetImagePixel(int x, int y)
    {
        ArNxtToolkit.ArNxtColor ret;

        ret = new ArNxtToolkit.ArNxtColor();

      if (x >= 0 && x < this.Width &&
          y >= 0 && y < this.Height)
      {
          // Unlocks at the end only when this call locks the bits.
          bool bNeedUnlock = !BitsLocked;
          unsafe
          {
              byte* pLockBits = LockBits();
              int iLineLength = LineLength;
              int bpp = BitsPerPixel;
              int iByteDepth = bpp / 8;
              if (iByteDepth >= 3)
              {
                  // With a positive stride the rows run top-down, as Bitmap.GetPixel counts them;
                  // only an inverted stride counts y from the bottom row.
                  // Example: height 100 and y 0 read row 0, or row 99 when inverted.
                  int iLine = (Inverted ? (Height - y - 1) : y);

                  byte* p = pLockBits + (iLine * iLineLength + iByteDepth * x);
                  // GDI+ stores 24 and 32 bit pixels as blue, green, red, alpha, so red is at
                  // offset 2. 24 bit images get alpha 255.
                  ret = new ArNxtToolkit.ArNxtColor(*(p + 2), *(p + 1), *(p + 0), iByteDepth > 3 ? *(p + 3) : (byte)255);
              }
          }
          if (bNeedUnlock && BitsLocked) UnlockBits();
      }
      return ret;
    }

    /// <summary>
    /// Tells you if a certain channel is available in this image.
    /// </summary>
    /// <param name="uuidChannel">A preset GUID for RDK</param>
    /// <returns>true if the channel is available, false otherwise.</returns>
    public bool ChannelInformationAvailable(Guid uuidChannel)
    {
        // Wireframe and object id channels are never reported as available.
        if (PostProcessPlugIn.PPID_WIREFRAME == uuidChannel)
            return false;

        if (PostProcessPlugIn.PPID_OBJECT_IDS == uuidChannel)
            return false;

        if (PostProcessPlugIn.PPID_ALPHA_TRANSPARENCY == uuidChannel)
        {
            if (null == m_Bitmap)
                return false;

            int iBitsPerPixel = BitsPerPixel;
            int iByteDepth = iBitsPerPixel / 8;

            // Alpha is available only in 32 bit formats.
            return (iByteDepth > 3);
        }
    return (null != m_Bitmap);
    }

    /// <summary>
    /// Returns the value of a certain channel at a given pixel location.
    /// For all builtin Rhino channels.
    /// </summary>
    /// <param name="uuidChannel">A preset GUID for RDK</param>
    /// <param name="x">Pixel x position</param>
    /// <param name="y">Pixel y position</param>
    /// <param name="fValueOut">pixel red value</param>
    /// <returns>true if this channel is available, false otherwise.</returns>
    public bool GetChannelValue(Guid uuidChannel, int x, int y, out float fValueOut)
    {
        // The out value is set first because every path, including the early false returns, must
        // assign it.
        fValueOut = 0;  // Initialise the output so we don't throw an error on the early exits

        BufferType buffer_type = GetBufferTypeFromGUID(uuidChannel); // we will need it for all future guid's
                                                                     // check the only 2 cases for a read of the current pixel

        if (BufferType.object_ids == buffer_type) return false;

        bool bIdRgbBuffer = false;
        switch (buffer_type)
        {
            case RDKImage.BufferType.red:
            case RDKImage.BufferType.blue:
            case RDKImage.BufferType.green:
            case RDKImage.BufferType.alpha:
            case RDKImage.BufferType.wireframe:
                bIdRgbBuffer = true;
                break;
            default:
                break;
        }

        if (bIdRgbBuffer)
        {
          // Colour channels are read with Bitmap.GetPixel, which throws when x or y is outside the
          // bitmap.
          ArNxtToolkit.ArNxtColor pixel = new ArNxtToolkit.ArNxtColor(m_Bitmap.GetPixel(x, y));
          switch (buffer_type)
          {
            case RDKImage.BufferType.red:
              fValueOut = pixel.m_r;
              return true;

            case RDKImage.BufferType.green:
              fValueOut = pixel.m_g;
              return true;

            case RDKImage.BufferType.blue:
              fValueOut = pixel.m_b;
              return true;

            case RDKImage.BufferType.alpha:
              fValueOut = pixel.m_a;
              return true;

            case RDKImage.BufferType.wireframe:
              // Wireframe sets 1.0 but reports the channel as unavailable.
              fValueOut = 1.0f ;
              return false;

            default:
              break;
          }
        }

        ArNxtToolkit.ArNxtColor pixel_and_alpha = new ArNxtToolkit.ArNxtColor();

        switch (buffer_type)
        {
        case RDKImage.BufferType.red:
          {
              fValueOut = GetImagePixel(x, y).m_r;
          }break;

        case RDKImage.BufferType.green:
            {
                fValueOut = GetImagePixel(x, y).m_g;
            }break;

        case RDKImage.BufferType.blue:
            {
                fValueOut = GetImagePixel(x, y).m_b;
            }break;

        case RDKImage.BufferType.alpha:
            {
                fValueOut = GetImagePixel(x, y).m_a;
            }break;

        case RDKImage.BufferType.luminance_red:
        {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_r;
          }break;

        case RDKImage.BufferType.luminance_green:
          {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_g;
          }break;

        case RDKImage.BufferType.luminance_blue:
          {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_b;
          }break;

        case RDKImage.BufferType.background_luminance_red:
          {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_r;
          } break;

        case RDKImage.BufferType.background_luminance_green:
          {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_g;
          }break;

        case RDKImage.BufferType.background_luminance_blue:
          {
            FlamingoView.GetPixelLuminance(x, y, ref pixel_and_alpha);
            fValueOut = pixel_and_alpha.m_b;
          } break;

        case RDKImage.BufferType.distance:
          {
            int iMaterialId = -1;
            // A negative return from the view means no hit at this pixel, so the channel is
            // reported unavailable.
            if (FlamingoView.PixelDistanceAndMaterial(x, y, ref fValueOut, ref iMaterialId) < 0)
            {
              return false;
            }
            // Converts the distance to document units.
            fValueOut *= (float)RenderParams.ToDocScale;
          } break;

        case RDKImage.BufferType.material:
          {
            int iMaterialId = 0;
            float fDistance = 0;
            if (FlamingoView.PixelDistanceAndMaterial(x, y, ref fDistance, ref iMaterialId) < 0)
            {
              return false;
            }
            fValueOut = iMaterialId;
          } break;
        
        default:
          return false;
        }
        return true;
      }


    /// <summary>
    /// Read the color at the x,y location.
    /// </summary>
    /// <param name="aUuidChannels">Sets of channels to read</param>
    /// <param name="x">The x location of sample</param>
    /// <param name="y">The x location of sample</param>
    /// <param name="aValuesOut">Return array of values</param>
    /// <returns>true if success, false otherwise.</returns>
    /// This function is using a bit of optimisation trickery. Fro when it can use the bitmap directly instead of the arnxt structures
    public bool GetChannelValues(ref Guid[] aUuidChannels, int x, int y, ref float[] aValuesOut,int iNumberOfValues)
    {
      // When every requested channel is a colour or alpha channel, the values come from the bitmap
      // alone and the native view is not queried.
      int i;
      int iRgbChannels = 0;
      for(i = 0; i < iNumberOfValues; i++)
      {
        RDKImage.BufferType buffer_type = GetBufferTypeFromGUID(aUuidChannels[i]);
        switch (buffer_type)
        {
          case RDKImage.BufferType.red:
          case RDKImage.BufferType.blue:
          case RDKImage.BufferType.green:
          case RDKImage.BufferType.alpha:
            iRgbChannels++;
            break;
          default:
            break;
        }
     }
      // Colour values from the bitmap are 0 to 255 bytes.
      if (iRgbChannels > 0)
      {
        ArNxtToolkit.ArNxtColor pixel = GetImagePixel(x, y);
        for (i = 0; i < iNumberOfValues; i++)
        {
          RDKImage.BufferType buffer_type = GetBufferTypeFromGUID(aUuidChannels[i]);
          switch (buffer_type)
          {
            case RDKImage.BufferType.red:
              aValuesOut[i] = pixel.m_r;
              break;

            case RDKImage.BufferType.green:
              aValuesOut[i] = pixel.m_g;
              break;

            case RDKImage.BufferType.blue:
              aValuesOut[i] = pixel.m_b;
              break;

            case RDKImage.BufferType.alpha:
              aValuesOut[i] = pixel.m_a;
              break;

            default:
              break;
          }
        }
        if (iRgbChannels == iNumberOfValues)
          return true;
      }

      ArNxtToolkit.ArNxtColor pixel_and_alpha = new ArNxtToolkit.ArNxtColor();
      ArNxtToolkit.ArNxtColor pixelLum = new ArNxtToolkit.ArNxtColor();
      // Mixed requests query the view, and its colour values overwrite those already read from the
      // bitmap.
      bool bSuccess = FlamingoView.GetPixel(x, y, ref pixel_and_alpha, ref pixelLum);
      if(!bSuccess)
        return false;

      for (i = 0; i < iNumberOfValues; i++)
      {
        RDKImage.BufferType buffer_type = GetBufferTypeFromGUID(aUuidChannels[i]);
        switch (buffer_type)
        {
          case RDKImage.BufferType.red:
            aValuesOut[i] = pixel_and_alpha.m_r;
            break;

          case RDKImage.BufferType.green:
            aValuesOut[i] = pixel_and_alpha.m_g;
            break;

          case RDKImage.BufferType.blue:
            aValuesOut[i] = pixel_and_alpha.m_b;
            break;

          case RDKImage.BufferType.alpha:
            aValuesOut[i] = pixel_and_alpha.m_a;
            break;

          case RDKImage.BufferType.luminance_red:
            aValuesOut[i] = pixelLum.m_r;
            break;

          case RDKImage.BufferType.luminance_green:
            aValuesOut[i] = pixelLum.m_g;
            break;

          case RDKImage.BufferType.luminance_blue:
            aValuesOut[i] = pixelLum.m_b;
            break;

          case RDKImage.BufferType.background_luminance_red:
          case RDKImage.BufferType.background_luminance_green:
          case RDKImage.BufferType.background_luminance_blue:
          case RDKImage.BufferType.distance:
          case RDKImage.BufferType.material:
            // These channels need a separate lookup per value. A failure there leaves the earlier
            // value in place and does not change the result.
            this.GetChannelValue(aUuidChannels[i], x, y, out aValuesOut[i]);
            break;

          default:
            break;
        }
      }
      return bSuccess;
    }
    #endregion

    #region interop methods
    /// <summary>
    /// The bitmap of the image.
    /// </summary>
    public Bitmap Bitmap { get { return m_Bitmap; } }

    /// <summary>
    /// Filled by the view when the bitmap is made or reset. It always holds 256 entries.
    /// </summary>
    public long[] Histogram { get { return m_Histogram; } }

    #endregion
  }
}
