namespace Drive.Common.Entities
{
    public class TrafficInfo
    {
        #region Public Properties
        // level: 0 free, 1, medium, 2 heavy, 3 blocked
        public TrafficInfo(uint level, uint percentLength)
        {
            this.Level = level;
            this.PercentLength = percentLength;
        }

        // level: 0 free, 1, medium, 2 heavy, 3 blocked
        public uint Level { get; private set; }

        public uint PercentLength { get; private set; }

        #endregion

    }
}
