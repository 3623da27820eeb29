using System.Collections.Generic;

namespace Core.LocationServices
{
    public static class LocationService
    {
        public static List<LocationItem> Locations { get; } = new List<LocationItem>();
    }

    public class LocationItem
    {
        public LocationItem(string Location)
        {
            this.Location = Location;
        }

        public string Location { get; set; }
    }
}
