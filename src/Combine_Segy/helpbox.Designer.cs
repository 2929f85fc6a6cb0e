namespace Combine_Segy
{
	public class helpbox : System.Windows.Forms.Form
	{
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		internal System.Windows.Forms.Label helpLabel;

        public helpbox()
        {
            bool initialized = false;
            try
            {
                InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }


        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.helpLabel = new System.Windows.Forms.Label();
			this.helpLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpLabel.Padding = new System.Windows.Forms.Padding(8);
			this.helpLabel.Text = "Add... puts SEG-Y files in the input list; Remove takes out the selected one. Save as... names the output file.\n\nCombine writes the first input's file header, then every trace of every input in list order, numbered from 1. Tick Band-pass to filter each trace between the low and high frequency (Hz) with a taper at each edge, and Scale by to multiply its samples.\n\nSelecting an input shows its parameters and statistics.\n\nCoordinates: latitude and longitude give the UTM or UPS position; azimuth and distance give the end point of the geodesic.";
			this.Controls.Add(this.helpLabel);
			this.Size = new System.Drawing.Size(300, 300);
			this.Text = "helpbox";
			this.Padding = new System.Windows.Forms.Padding(0);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
    
        #endregion
    }
}
