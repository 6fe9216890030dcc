/*
 * Lists every known city in a combo box and keeps the selection in step with a linked map control
 * in both directions. A place change on the map selects the nearest city, and choosing a city
 * moves the map to it. m_bOnPlaceChanged is cleared around each update so that a change made by
 * one side does not bounce back through the other side's handler.
 */
using System;
using System.Windows.Forms;

using MIROZO.WinForms.RDK;

namespace MIROZO.WinForms.RDK
{
  public class RhRdkCityComboBox : ComboBox
  {
    protected CRhRdkMapCtrl m_LinkedMapCtrl = null;

    private System.ComponentModel.IContainer components;

    protected bool m_bOnPlaceChanged = true;
    #region Initializing Code
    public RhRdkCityComboBox()
      : base()
    {
      InitializeComponent();

      foreach (CRhRdkCity city in CRhRdkCity.Cities)
        Items.Add(city);
    }
    #endregion

    public CRhRdkMapCtrl LinkedMapControl
    {
      get
      {
        return m_LinkedMapCtrl;
      }

      // Unsubscribes from the old map before subscribing to the new one, so only the current map
      // raises events into this box.
      set
      {
        if (value != m_LinkedMapCtrl)
        {
          if (null != m_LinkedMapCtrl)
            m_LinkedMapCtrl.PlaceChanged -= new EventHandler(LinkedMapCtrl_PlaceChanged);

          m_LinkedMapCtrl = value;

          if (null != m_LinkedMapCtrl)
            m_LinkedMapCtrl.PlaceChanged += new EventHandler(LinkedMapCtrl_PlaceChanged);
        }
      }
    }

    private void LinkedMapCtrl_PlaceChanged(object sender, EventArgs e)
    {
      if (m_bOnPlaceChanged && null != LinkedMapControl)
      {
        m_bOnPlaceChanged = false;
        SelectedCity = CRhRdkCity.FindNearest(LinkedMapControl.Latitude, LinkedMapControl.Longitude);
        m_bOnPlaceChanged = true;
      }
    }

    protected override void OnSelectedValueChanged(EventArgs e)
    {
      base.OnSelectedValueChanged(e);

      if (m_bOnPlaceChanged && null != LinkedMapControl)
      {
        CRhRdkCity city = SelectedCity;

        if (null != city)
        {
          m_bOnPlaceChanged = false;
          LinkedMapControl.SetLocation(city.Latitude, city.Longitude, true);
          m_bOnPlaceChanged = true;
        }
      }
    }

    public CRhRdkCity SelectedCity
    {
      get
      {
        return SelectedItem as CRhRdkCity;
      }

      set
      {
        // IndexOf gives -1 for null or for a city not in the list, and that value clears the
        // selection.
        SelectedIndex = IndexOf(value);
      }
    }

    public int IndexOf(double dLatitude, double dLongitude)
    {
      return IndexOf(CRhRdkCity.FindNearest(dLatitude, dLongitude));
    }

    /// <summary>
    /// Linear search using the == operator of CRhRdkCity; returns -1 for null or when nothing
    /// matches.
    /// </summary>
    public int IndexOf(CRhRdkCity city)
    {
      if (null != city)
      {
        for (int i = 0; i < Items.Count; i++)
        {
          CRhRdkCity cityN = Items[i] as CRhRdkCity;
          if (cityN == city)
          {
            return i;
          }
        }
      }

      return -1;
    }

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing && (null != components))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
  }
}
