namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Schema
{

    /// <summary>
    /// Automatic Node
    /// </summary>
    internal class SchemeAutomatic
    {
        #region Properties

        /// <summary>
        /// Retrun Seed
        /// </summary>
        public SchemeColorRange Primary
        {
            // Base hue, built unchanged from the seed.
            get { return m_scrPrimary; }
        }

        /// <summary>
        /// Return Secodary ( (0deg + 45deg) % 360deg - SEED 
        /// </summary>
        public SchemeColorRange Secondary
        {
            get { return m_scrSecondary; }
        }

        /// <summary>
        /// Return Complementary (180deg + 0deg) % 360deg - SEED
        /// </summary>
        public SchemeColorRange Complementary
        {
            get { return m_scrComplementary; }
        }

        /// <summary>
        /// Return Alternative (180deg + 45deg) % 360deg - SEED
        /// </summary>
        public SchemeColorRange Alternative
        {
            get { return m_scrAlternative; }
        }

        #endregion
        #region Constrcutor

        /// <summary>
        /// Generate Automatic Color Scheme
        /// </summary>
        /// <param name="dblHue">Completly saturated and 50% luminance color Hue</param>
        internal SchemeAutomatic(double dblHue)
        {
            // All four ranges are built once here and never recomputed, so an instance is fixed to
            // one seed hue.
            UpdateColors(dblHue);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Update Color sets based on given value. 
        /// </summary>
        /// <param name="dblHue">HSL Hue of seed color</param>
        private void UpdateColors(double dblHue)
        {
            //Seed
            m_scrPrimary = new SchemeColorRange(dblHue, 0.5f);

            //Seed + 0.125f trun
            m_scrSecondary = new SchemeColorRange((dblHue + 45d) % 360d, 0.5f);

            //Seed + Half turn
            m_scrComplementary = new SchemeColorRange((dblHue + 180d) % 360d, 0.5f);

            //Seed + Half turn + 0.125f turn
            m_scrAlternative = new SchemeColorRange((dblHue + 180d + 45d) % 360d, 0.5f);
        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Each range holds five shades of one hue, from SchemeColorRange.
        /// </summary>
        private SchemeColorRange      m_scrPrimary;
        private SchemeColorRange      m_scrSecondary;
        private SchemeColorRange      m_scrComplementary;
        private SchemeColorRange      m_scrAlternative;
        #endregion
    }
}
