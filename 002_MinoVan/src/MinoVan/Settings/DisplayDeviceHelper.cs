namespace MinoVan.Settings
{
    using System;
    using System.Text;
    using SelraVio;

    /// <summary>
    /// Computes the timings of a video mode and the EDID that a device presents on its input for an input setting.
    /// </summary>
    public static class DisplayDeviceHelper
    {
        /// <summary>
        /// The PNP manufacturer ID written in the EDID.
        /// </summary>
        private const string EdidManufacturerId = "MTX";

        /// <summary>
        /// The monitor name written in the EDID (13 characters at most).
        /// </summary>
        private const string EdidMonitorName = "QH2GO";

        /// <summary>
        /// The year of manufacture written in the EDID.
        /// </summary>
        private const int EdidManufactureYear = 2019;

        /// <summary>
        /// Calculates the VESA CVT reduced blanking (version 1) timings of a mode.
        /// </summary>
        /// <param name="width">The active width in pixels.</param>
        /// <param name="height">The active height in lines.</param>
        /// <param name="refreshHz">The requested vertical refresh rate in Hz.</param>
        /// <returns>The timings.</returns>
        public static Timings CalculateCVTRv1Timings(uint width, uint height, uint refreshHz)
        {
            const double CellGranularity = 8;
            const double MinVerticalBlankUs = 460;
            const uint FrontPorchLines = 3;
            const uint MinBackPorchLines = 6;
            const uint HorizontalBlank = 160;
            const uint HorizontalSync = 32;
            const double ClockStepMHz = 0.25;

            uint activeWidth = (uint)(Math.Floor(width / CellGranularity) * CellGranularity);

            // The vertical sync width tells the aspect ratio.
            uint verticalSync = 10;
            if (height % 3 == 0 && height * 4 / 3 == activeWidth)
            {
                verticalSync = 4;
            }
            else if (height % 9 == 0 && height * 16 / 9 == activeWidth)
            {
                verticalSync = 5;
            }
            else if (height % 10 == 0 && height * 16 / 10 == activeWidth)
            {
                verticalSync = 6;
            }
            else if ((height % 4 == 0 && height * 5 / 4 == activeWidth) || (height % 9 == 0 && height * 15 / 9 == activeWidth))
            {
                verticalSync = 7;
            }

            double horizontalPeriodUs = ((1000000.0 / refreshHz) - MinVerticalBlankUs) / height;
            uint blankingLines = (uint)Math.Floor(MinVerticalBlankUs / horizontalPeriodUs) + 1;
            blankingLines = Math.Max(blankingLines, FrontPorchLines + verticalSync + MinBackPorchLines);

            uint totalLines = height + blankingLines;
            uint totalPixels = activeWidth + HorizontalBlank;
            double pixelClockMHz = ClockStepMHz * Math.Floor(((double)refreshHz * totalLines * totalPixels / 1000000.0) / ClockStepMHz);

            return new Timings
            {
                Width = activeWidth,
                Height = height,
                PixelClock = pixelClockMHz,
                VerticalRefresh = pixelClockMHz * 1000000.0 / ((double)totalPixels * totalLines),
                HorizentalSync = HorizontalSync,
                HorizentalBackPorch = HorizontalBlank / 2,
                HorizentalFrontPorch = HorizontalBlank - HorizontalSync - (HorizontalBlank / 2),
                VerticalFrontPorch = FrontPorchLines,
                VerticalSync = verticalSync,
                VerticalBlackPorch = blankingLines - FrontPorchLines - verticalSync,
                HorizentalSyncPolarity = true,
                VerticalSyncPolarity = false
            };
        }

        /// <summary>
        /// Builds the EDID (version 1.3) that describes the mode, with a CEA-861 extension for HDMI (audio blocks when audio is enabled).
        /// </summary>
        /// <param name="inputConnectorType">The input connector of the device.</param>
        /// <param name="width">The active width in pixels.</param>
        /// <param name="height">The active height in lines.</param>
        /// <param name="audioEnabled">If set to <c>true</c>, the EDID announces audio (HDMI only).</param>
        /// <param name="timings">The timings of the mode.</param>
        /// <returns>The EDID bytes as an upper-case hexadecimal string, <c>null</c> if the mode can't be described.</returns>
        public static string GetDisplayDeviceDescriptor(InputConnectorType inputConnectorType, uint width, uint height, bool audioEnabled, Timings timings)
        {
            if (timings == null)
            {
                return null;
            }

            uint horizontalBlank = timings.HorizentalFrontPorch + timings.HorizentalSync + timings.HorizentalBackPorch;
            uint verticalBlank = timings.VerticalFrontPorch + timings.VerticalSync + timings.VerticalBlackPorch;
            uint pixelClock10kHz = (uint)Math.Round(timings.PixelClock * 100);
            double horizontalFrequencyKHz = timings.PixelClock * 1000 / (width + horizontalBlank);
            double verticalFrequencyHz = horizontalFrequencyKHz * 1000 / (height + verticalBlank);

            if (width == 0 || height == 0 || width > 0xFFF || height > 0xFFF || horizontalBlank > 0xFFF || verticalBlank > 0xFFF
                || pixelClock10kHz == 0 || pixelClock10kHz > 0xFFFF || timings.HorizentalFrontPorch > 0x3FF || timings.HorizentalSync > 0x3FF
                || timings.VerticalFrontPorch > 0x3F || timings.VerticalSync > 0x3F || horizontalFrequencyKHz > 255 || verticalFrequencyHz > 255)
            {
                return null;
            }

            bool isHdmi = inputConnectorType == InputConnectorType.HDMI;
            byte[] edid = new byte[isHdmi ? 256 : 128];

            // Header.
            edid[1] = edid[2] = edid[3] = edid[4] = edid[5] = edid[6] = 0xFF;

            // Manufacturer ID (three 5-bit letters) and year of manufacture; product code, serial number and week stay 0.
            int manufacturerId = ((EdidManufacturerId[0] - '@') << 10) | ((EdidManufacturerId[1] - '@') << 5) | (EdidManufacturerId[2] - '@');
            edid[8] = (byte)(manufacturerId >> 8);
            edid[9] = (byte)manufacturerId;
            edid[0x11] = (byte)(EdidManufactureYear - 1990);

            // EDID version 1.3 (the version that HDMI requires).
            edid[0x12] = 1;
            edid[0x13] = 3;

            // Digital input.
            edid[0x14] = 0x80;

            // Screen size undefined (0 x 0), gamma 2.2, RGB colour display, sRGB default colour space and preferred timing in the first descriptor.
            edid[0x17] = 220 - 100;
            edid[0x18] = 0x0E;

            // Chromaticity: sRGB primaries and D65 white point, 10-bit fractions.
            int[] chromaticity = new int[8];
            double[] srgb = { 0.640, 0.330, 0.300, 0.600, 0.150, 0.060, 0.3127, 0.3290 };
            for (int i = 0; i < 8; i++)
            {
                chromaticity[i] = (int)Math.Round(srgb[i] * 1024);
                edid[0x1B + i] = (byte)(chromaticity[i] >> 2);
            }

            edid[0x19] = (byte)(((chromaticity[0] & 3) << 6) | ((chromaticity[1] & 3) << 4) | ((chromaticity[2] & 3) << 2) | (chromaticity[3] & 3));
            edid[0x1A] = (byte)(((chromaticity[4] & 3) << 6) | ((chromaticity[5] & 3) << 4) | ((chromaticity[6] & 3) << 2) | (chromaticity[7] & 3));

            // Established timing 640x480@60 (required by CEA-861 and HDMI); standard timings unused.
            edid[0x23] = 0x20;
            for (int i = 0x26; i < 0x36; i++)
            {
                edid[i] = 0x01;
            }

            // Descriptor 1: detailed timing descriptor (preferred mode).
            int dtd = 0x36;
            edid[dtd + 0] = (byte)pixelClock10kHz;
            edid[dtd + 1] = (byte)(pixelClock10kHz >> 8);
            edid[dtd + 2] = (byte)width;
            edid[dtd + 3] = (byte)horizontalBlank;
            edid[dtd + 4] = (byte)(((width >> 8) << 4) | (horizontalBlank >> 8));
            edid[dtd + 5] = (byte)height;
            edid[dtd + 6] = (byte)verticalBlank;
            edid[dtd + 7] = (byte)(((height >> 8) << 4) | (verticalBlank >> 8));
            edid[dtd + 8] = (byte)timings.HorizentalFrontPorch;
            edid[dtd + 9] = (byte)timings.HorizentalSync;
            edid[dtd + 10] = (byte)(((timings.VerticalFrontPorch & 0x0F) << 4) | (timings.VerticalSync & 0x0F));
            edid[dtd + 11] = (byte)(((timings.HorizentalFrontPorch >> 8) << 6) | ((timings.HorizentalSync >> 8) << 4) | ((timings.VerticalFrontPorch >> 4) << 2) | (timings.VerticalSync >> 4));
            edid[dtd + 17] = (byte)(0x18 | (timings.VerticalSyncPolarity ? 0x04 : 0x00) | (timings.HorizentalSyncPolarity ? 0x02 : 0x00));

            // Descriptor 2: monitor name, ended by a line feed and padded with spaces.
            int nameDescriptor = 0x48;
            edid[nameDescriptor + 3] = 0xFC;
            byte[] name = Encoding.ASCII.GetBytes(EdidMonitorName + "\n".PadRight(13 - EdidMonitorName.Length));
            Array.Copy(name, 0, edid, nameDescriptor + 5, 13);

            // Descriptor 3: range limits covering the mode and 640x480@60, no secondary timing formula.
            int rangeDescriptor = 0x5A;
            edid[rangeDescriptor + 3] = 0xFD;
            edid[rangeDescriptor + 5] = (byte)Math.Min(59, Math.Floor(verticalFrequencyHz));
            edid[rangeDescriptor + 6] = (byte)Math.Max(61, Math.Ceiling(verticalFrequencyHz));
            edid[rangeDescriptor + 7] = (byte)Math.Min(31, Math.Floor(horizontalFrequencyKHz));
            edid[rangeDescriptor + 8] = (byte)Math.Max(32, Math.Ceiling(horizontalFrequencyKHz));
            edid[rangeDescriptor + 9] = (byte)Math.Ceiling(timings.PixelClock / 10);
            edid[rangeDescriptor + 11] = 0x0A;
            for (int i = rangeDescriptor + 12; i < rangeDescriptor + 18; i++)
            {
                edid[i] = 0x20;
            }

            // Descriptor 4: dummy descriptor.
            edid[0x6C + 3] = 0x10;

            if (isHdmi)
            {
                // One CEA-861 extension block.
                edid[0x7E] = 1;

                int ext = 128;
                int index = ext + 4;
                edid[ext + 0] = 0x02;
                edid[ext + 1] = 0x03;

                if (audioEnabled)
                {
                    // Audio data block: LPCM, 2 channels, 32/44.1/48 kHz, 16/20/24 bits.
                    edid[index++] = (1 << 5) | 3;
                    edid[index++] = (1 << 3) | (2 - 1);
                    edid[index++] = 0x07;
                    edid[index++] = 0x07;

                    // Speaker allocation data block: front left and front right.
                    edid[index++] = (4 << 5) | 3;
                    edid[index++] = 0x01;
                    edid[index++] = 0x00;
                    edid[index++] = 0x00;
                }

                // Video capability data block: RGB quantization range selectable, IT and CE formats underscanned.
                edid[index++] = (7 << 5) | 2;
                edid[index++] = 0x00;
                edid[index++] = 0x4A;

                // HDMI vendor specific data block: IEEE OUI 00-0C-03, physical address 1.0.0.0.
                edid[index++] = (3 << 5) | 5;
                edid[index++] = 0x03;
                edid[index++] = 0x0C;
                edid[index++] = 0x00;
                edid[index++] = 0x10;
                edid[index++] = 0x00;

                // No detailed timing descriptor follows the data blocks; underscan, basic audio flag and one native format (the preferred mode).
                edid[ext + 2] = (byte)(index - ext);
                edid[ext + 3] = (byte)(0x80 | (audioEnabled ? 0x40 : 0x00) | 0x01);

                edid[ext + 127] = Checksum(edid, ext);
            }

            edid[0x7F] = Checksum(edid, 0);

            return Convert.ToHexString(edid);
        }

        /// <summary>
        /// Computes the checksum byte of a 128-byte EDID block (the block's bytes add up to 0 modulo 256).
        /// </summary>
        /// <param name="edid">The EDID bytes.</param>
        /// <param name="blockStart">The offset of the block.</param>
        /// <returns>The checksum byte.</returns>
        private static byte Checksum(byte[] edid, int blockStart)
        {
            int sum = 0;
            for (int i = blockStart; i < blockStart + 127; i++)
            {
                sum += edid[i];
            }

            return (byte)((256 - (sum % 256)) % 256);
        }
    }
}
