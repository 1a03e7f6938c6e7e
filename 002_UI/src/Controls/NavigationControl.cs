/*
 * Shows a vertical list of step names with an icon column beside them. InitSteps must run first:
 * it copies the names and rebuilds the two-column table, with one label per row in the right
 * column and an arrow icon only on the first row. SetStep then walks the same rows and sets each
 * left-column icon: the yes image for earlier rows, the arrow for the current row and no image for
 * later ones. Both methods share _stepNames, whose count sets how many rows SetStep touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace UI.Controls
{
        public partial class NavigationControl : UserControl
        {
                #region members

                /// <summary>
                /// Copy of the names passed to InitSteps; its count is the number of step rows and
                /// the upper bound that SetStep checks against.
                /// </summary>
                private List<string> _stepNames = new List<string>();
                #endregion

                #region constructors

                public NavigationControl()
                {
                        InitializeComponent();
                }
                #endregion

                #region public methods

                public void InitSteps(List<string> stepNames)
                {
                        //store the steps
                        _stepNames.Clear();
                        // AddRange copies the entries, so later changes to the caller's list do
                        // not alter the rows.
                        _stepNames.AddRange(stepNames);

                        //clear the controls
                        this.tblNavigation.Controls.Clear();
                        // One row more than there are steps: with 3 steps the table has 4 rows,
                        // rows 0 to 2 fixed at 20 pixels and row 3 the AutoSize row added after
                        // the loop.
                        this.tblNavigation.RowCount = _stepNames.Count() + 1;
                        this.tblNavigation.RowStyles.Clear();

                        for (int index = 0; index < _stepNames.Count(); index++)
                        {
                                this.tblNavigation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
                                //add the first step icon
                                if (index == 0)
                                {
                                        // Only row 0 gets an icon here; SetStep adds the pictures
                                        // for other rows when they are reached.
                                        PictureBox picture = new PictureBox();
                                        picture.Image = Properties.Resources.arrow;
                                        picture.Name = "picture" + index;
                                        this.tblNavigation.Controls.Add(picture, 0, index);
                                }

                                //add the step name
                                Label label = new Label();
                                label.Dock = DockStyle.Fill;
                                label.TextAlign = ContentAlignment.MiddleLeft;
                                label.Text = _stepNames[index];
                                label.Name = "lbl" + index;
                                this.tblNavigation.Controls.Add(label, 1, index);
                        }
                        this.tblNavigation.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                public void SetStep(int step)
                {
                        // Valid steps run from 0 to count minus one; with no steps loaded, every
                        // non-negative step throws.
                        if (step >= _stepNames.Count)
                        {
                                throw new ArgumentException("Index is outside the array.");
                        }
                        for (int index = 0; index < _stepNames.Count; index++)
                        {
                                object control = this.tblNavigation.GetControlFromPosition(0, index);
                                PictureBox picture = null;
                                if ((control != null) && (control is PictureBox))
                                {
                                        picture = (PictureBox)control;
                                }
                                else
                                {
                                        // A row without a picture gets a new one; if that row
                                        // comes after the step, it is never added to the table.
                                        picture = new PictureBox();
                                }
                                // Example with 3 steps and SetStep(1): row 0 shows yes, row 1
                                // shows the arrow, and row 2 has its image cleared.
                                if (index > step)
                                {
                                        picture.Image = null;
                                }
                                else
                                {
                                        if (index < step)
                                        {
                                                picture.Image = Properties.Resources.yes;
                                        }
                                        else if (index == step)
                                        {
                                                picture.Image = Properties.Resources.arrow;
                                        }
                                        picture.Name = "picture" + index;
                                        // Places the picture in column 0 of this row, so every row
                                        // up to the step ends up with an icon.
                                        this.tblNavigation.Controls.Add(picture, 0, index);

                                }
                        }

                }
                #endregion

        }

}
