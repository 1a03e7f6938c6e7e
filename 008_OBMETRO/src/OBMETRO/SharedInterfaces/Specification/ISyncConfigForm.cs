/*
 * Describes a Windows Forms view with a property grid, LEDistr value and source, and an
 * AddNewDistributor event.
 */
using System.Windows.Forms;
using System;

namespace OBMETRO.SharedInterfaces.Specification
{
  public  interface ISyncConfigForm
    {
      void InitPropertyGrid();

      /// <summary>
      /// Write-only, so callers can set this value but not read it back.
      /// </summary>
      object LEDistrValue { set; }
      object LEDistrDataSource { get; set; }

      bool EnableAddDistrButton { set; }

      event EventHandler AddNewDistributor;
    }
}
