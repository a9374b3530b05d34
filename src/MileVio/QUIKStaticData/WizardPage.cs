/*
 * Provides a form page where the user picks a bar scale and types comma-separated symbols, and
 * GetDSSymbols combines both into a DSSymbols. The constructor binds both combo boxes to in-memory
 * lists. Changing the scale selection enables the interval combo only for the intraday entry.
 * GetBarDataScale maps the scale index to a BarDataScale and reads the interval only for that
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WealthLab;

namespace MileVio.QUIKStaticData
{
  public class WizardPage : UserControl
  {
    private List<string> _barScaleDataSource;
    private List<int> _barScalesValueDataSource;
    private System.ComponentModel.IContainer components;

    public WizardPage()
    {
      this.InitializeComponent();
      // The order of these entries must match the case indices in GetBarDataScale, and index 1 is
      // also checked in BarScaleIsSetIntradayValue.
      _barScaleDataSource = new List<string> { "Daily", "Intraday", "Each Transaction", "Weekly", "Monthly" };
      _barScalesValueDataSource = new List<int> { 1, 5, 10, 15, 30, 60 };
      cmbBoxBarScale.DataSource = _barScaleDataSource;
      cmbBoxIntradayIntervals.DataSource = _barScalesValueDataSource;
      pctrBoxWarning.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
    }

    public DSSymbols GetDSSymbols()
    {
      BarDataScale barDataScale = GetBarDataScale();
      List<string> symbolsList = new List<string>();
      symbolsList.AddRange(GetTextSymbolsList());
      DSSymbols dsSymbols = new DSSymbols(barDataScale, symbolsList);
      return dsSymbols;
    }

    private List<string> GetTextSymbolsList()
    {
      string textSymbols = rchBoxSymbols.Text;
      // Example: "SBER, GAZP\n" becomes "SBER,GAZP" and splits into ["SBER", "GAZP"]. A trailing
      // comma leaves an empty last entry, and empty text gives one empty string.
      string[] removeChars = { "\n", " ", "." };
      foreach (string removeChar in removeChars)
      {
        textSymbols = textSymbols.Replace(removeChar, null);
      }
      char[] splitChars = { ',' };
      string[] symbolsArray = textSymbols.Split(splitChars);
      List<string> symbolsList = new List<string>();
      symbolsList.AddRange(symbolsArray);
      return symbolsList;
    }
    
    private BarDataScale GetBarDataScale()
    {
      BarDataScale result;
      switch (cmbBoxBarScale.SelectedIndex)
      {
        case 0:
        {
          result = new BarDataScale(BarScale.Daily, 1);
          break;
        }
        case 1:
        {
          // The cast unboxes the selected item, which is an int because the data source is a
          // List<int>.
          result = new BarDataScale(BarScale.Minute, (int)cmbBoxIntradayIntervals.SelectedItem);
          break;
        }
        case 2:
        {
          result = new BarDataScale(BarScale.Tick, 0);
          break;
        }
        case 3:
        {
          result = new BarDataScale(BarScale.Weekly, 0);
          break;
        }
        case 4:
        {
          result = new BarDataScale(BarScale.Monthly, 0);
          break;
        }
        default:
        {
          // Reached when nothing is selected (index -1), so the caller receives
          // default(BarDataScale).
          result = default(BarDataScale);
          break;
        }
      }
      return result;
    }

    private void BarScaleIsSetIntradayValue(object sender, EventArgs e)
    {
      // This is a reference comparison, and it matches because the combo box holds the same string
      // instances as _barScaleDataSource.
      if (cmbBoxBarScale.SelectedItem == (object)_barScaleDataSource[1])
      {
        cmbBoxIntradayIntervals.Enabled = true;
      }
      else
      {
        cmbBoxIntradayIntervals.Enabled = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmbBoxBarScale = new System.Windows.Forms.ComboBox();
      this.lblBarScale = new System.Windows.Forms.Label();
      this.cmbBoxIntradayIntervals = new System.Windows.Forms.ComboBox();
      this.rchBoxSymbols = new System.Windows.Forms.RichTextBox();
      this.grpBoxWarning = new System.Windows.Forms.GroupBox();
      this.pctrBoxWarning = new System.Windows.Forms.PictureBox();
      this.rchBoxWarning = new System.Windows.Forms.RichTextBox();
      this.grpBoxWarning.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pctrBoxWarning)).BeginInit();
      this.SuspendLayout();
      // 
      // cmbBoxBarScale
      // 
      this.cmbBoxBarScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbBoxBarScale.FormattingEnabled = true;
      this.cmbBoxBarScale.Location = new System.Drawing.Point(81, 3);
      this.cmbBoxBarScale.Name = "cmbBoxBarScale";
      this.cmbBoxBarScale.Size = new System.Drawing.Size(118, 21);
      this.cmbBoxBarScale.TabIndex = 0;
      this.cmbBoxBarScale.SelectedValueChanged += new System.EventHandler(this.BarScaleIsSetIntradayValue);
      // 
      // lblBarScale
      // 
      this.lblBarScale.AutoSize = true;
      this.lblBarScale.Location = new System.Drawing.Point(4, 6);
      this.lblBarScale.Name = "lblBarScale";
      this.lblBarScale.Size = new System.Drawing.Size(71, 13);
      this.lblBarScale.TabIndex = 1;
      this.lblBarScale.Text = "Scale of data";
      // 
      // cmbBoxIntradayIntervals
      // 
      this.cmbBoxIntradayIntervals.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbBoxIntradayIntervals.FormattingEnabled = true;
      this.cmbBoxIntradayIntervals.Location = new System.Drawing.Point(205, 3);
      this.cmbBoxIntradayIntervals.Name = "cmbBoxIntradayIntervals";
      this.cmbBoxIntradayIntervals.Size = new System.Drawing.Size(47, 21);
      this.cmbBoxIntradayIntervals.TabIndex = 2;
      // 
      // rchBoxSymbols
      // 
      this.rchBoxSymbols.Location = new System.Drawing.Point(7, 90);
      this.rchBoxSymbols.Name = "rchBoxSymbols";
      this.rchBoxSymbols.Size = new System.Drawing.Size(536, 267);
      this.rchBoxSymbols.TabIndex = 4;
      this.rchBoxSymbols.Text = "";
      // 
      // grpBoxWarning
      // 
      this.grpBoxWarning.Controls.Add(this.pctrBoxWarning);
      this.grpBoxWarning.Controls.Add(this.rchBoxWarning);
      this.grpBoxWarning.Location = new System.Drawing.Point(7, 25);
      this.grpBoxWarning.Name = "grpBoxWarning";
      this.grpBoxWarning.Size = new System.Drawing.Size(536, 59);
      this.grpBoxWarning.TabIndex = 5;
      this.grpBoxWarning.TabStop = false;
      // 
      // pctrBoxWarning
      // 
      this.pctrBoxWarning.Location = new System.Drawing.Point(7, 10);
      this.pctrBoxWarning.Name = "pctrBoxWarning";
      this.pctrBoxWarning.Size = new System.Drawing.Size(45, 45);
      this.pctrBoxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pctrBoxWarning.TabIndex = 1;
      this.pctrBoxWarning.TabStop = false;
      // 
      // rchBoxWarning
      // 
      this.rchBoxWarning.BackColor = System.Drawing.SystemColors.Control;
      this.rchBoxWarning.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.rchBoxWarning.Enabled = false;
      this.rchBoxWarning.Location = new System.Drawing.Point(56, 13);
      this.rchBoxWarning.Name = "rchBoxWarning";
      this.rchBoxWarning.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
      this.rchBoxWarning.Size = new System.Drawing.Size(474, 43);
      this.rchBoxWarning.TabIndex = 0;
      this.rchBoxWarning.Text = "Warning ! Check the time zone of your broker and set the corresponding in the righ" +
          "t. Additional information in WealthLab Help.";
      // 
      // WizardPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.grpBoxWarning);
      this.Controls.Add(this.rchBoxSymbols);
      this.Controls.Add(this.cmbBoxBarScale);
      this.Controls.Add(this.lblBarScale);
      this.Controls.Add(this.cmbBoxIntradayIntervals);
      this.Name = "WizardPage";
      this.Size = new System.Drawing.Size(550, 360);
      this.grpBoxWarning.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pctrBoxWarning)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private ComboBox cmbBoxBarScale;
    private Label lblBarScale;
    private RichTextBox rchBoxSymbols;
    private ComboBox cmbBoxIntradayIntervals;
    private GroupBox grpBoxWarning;
    private PictureBox pctrBoxWarning;
    private RichTextBox rchBoxWarning;
  }
}
