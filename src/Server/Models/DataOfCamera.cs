/*
 * A car number as a camera recorded it, keyed by DataOfCameraID.
 */
namespace Server
{
    public partial class DataOfCamera
    {
        public int DataOfCameraID { get; set; }
        public string CarNumber { get; set; }
    }
}
