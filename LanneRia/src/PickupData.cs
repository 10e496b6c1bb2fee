/*
 * Groups twenty independent boolean flags in a value type, and Init clears them all.
 */
namespace LanneRia
{
    /// <summary>
    /// Данные "собираемых" предметов
    /// </summary>
    public struct PickupData
    {
        public bool Data1;
        public bool Data2;
        public bool Data3;
        public bool Data4;
        public bool Data5;
        public bool Data6;
        public bool Data7;
        public bool Data8;
        public bool Data9;
        public bool Data10;
        public bool Data11;
        public bool Data12;
        public bool Data13;
        public bool Data14;
        public bool Data15;
        public bool Data16;
        public bool Data17;
        public bool Data18;
        public bool Data19;
        public bool Data20;

        /// <summary>
        /// Sets every flag to false, which matches what a freshly defaulted struct already holds.
        /// This resets an existing instance in place.
        /// </summary>
        public void Init()
        {
            Data1 = false;
            Data2 = false;
            Data3 = false;
            Data4 = false;
            Data5 = false;
            Data6 = false;
            Data7 = false;
            Data8 = false;
            Data9 = false;
            Data10 = false;
            Data11 = false;
            Data12 = false;
            Data13 = false;
            Data14 = false;
            Data15 = false;
            Data16 = false;
            Data17 = false;
            Data18 = false;
            Data19 = false;
            Data20 = false;
        }

    }
}
