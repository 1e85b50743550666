namespace UCIIP
{
    public partial class SatInputCtrl
    {
        /// <summary>
        /// helper for setInputMode: one quattro LNB, mode 1..4 for satellite A..D, 7 for all four.
        /// </summary>
        private void setQuattro(byte mode)
        {
            string satellite;
            switch (mode & 7)
            {
                case 1: satellite = "A"; break;
                case 2: satellite = "B"; break;
                case 3: satellite = "C"; break;
                case 4: satellite = "D"; break;
                default: satellite = "A/B/C/D"; break;
            }
            showSingle("Quattro LNB\r\n(Satellite " + satellite + ")");
        }

        /// <summary>
        /// helper for setInputMode: one wideband LNB, mode 0x10..0x40 for satellite A..D.
        /// </summary>
        private void setSingleLnb(byte mode)
        {
            showSingle("Wideband LNB\r\n(Satellite " + (char)('A' + (mode >> 4) - 1) + ")");
        }

        private void showSingle(string text)
        {
            // Showing the quattro label makes setPosition use its one-input layout.
            quattroLabel.Text = text;
            quattroLabel.Visible = true;
            pictureBoxQ.Visible = true;
            wideLabelA.Visible = false;
            wideLabelB.Visible = false;
            pictureBoxA.Visible = false;
            pictureBoxB.Visible = false;
            Visible = true;
        }
    }
}
