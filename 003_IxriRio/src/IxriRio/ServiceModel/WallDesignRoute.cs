using SelraVio;
using ServiceStack;

namespace IxriRio.ServiceModel
{
    /// <summary>
    /// Request DTOs of WallDesignService; the paths are the ones DesignServiceInterface calls (plus ".json").
    /// </summary>
    public class WallDesignRoute
    {
        [Route("/GetWallDesigns", "GET")]
        public class GetWallDesigns
        {
        }

        [Route("/GetActiveWallDesign", "GET")]
        public class GetActiveWallDesign
        {
        }

        /// <summary>Body: the PhysicalWall (Width, Height, UnitMeasurement).</summary>
        [Route("/NewWallDesign/{DesignName}/{DesignMode}", "POST")]
        public class NewWallDesign
        {
            /// <summary>
            /// DesignName and DesignMode are bound from the path. Width, Height and UnitMeasurement
            /// come from the body.
            /// </summary>
            public string DesignName { get; set; }
            public DesignMode DesignMode { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public UnitMeasurement UnitMeasurement { get; set; }
        }

        /// <summary>Body: the PhysicalWall.</summary>
        [Route("/SetPhysicalWall", "PUT")]
        public class SetPhysicalWall : PhysicalWall
        {
        }

        [Route("/OpenWallDesign/{DesignName}", "POST")]
        public class OpenWallDesign
        {
            /// <summary>
            /// The name is taken from a path segment. Names that match REGEX_VALID_DESIGN_NAME
            /// cannot contain "/" or "?", which would split or end the route.
            /// </summary>
            public string DesignName { get; set; }
        }

        [Route("/SaveWallDesign", "POST")]
        public class SaveWallDesign
        {
        }

        [Route("/CloseWallDesign", "POST")]
        public class CloseWallDesign
        {
        }

        /// <summary>DesignName is the new name of the open design.</summary>
        [Route("/RenameWallDesign/{DesignName}", "PUT")]
        public class RenameWallDesign
        {
            /// <summary>
            /// This is the new name only. The design renamed is the open one, so the old name is
            /// not sent.
            /// </summary>
            public string DesignName { get; set; }
        }

        [Route("/DeleteWallDesign/{DesignName}", "DELETE")]
        public class DeleteWallDesign
        {
            /// <summary>
            /// The name comes from the path, so the same segment rules apply as for OpenWallDesign.
            /// </summary>
            public string DesignName { get; set; }
        }

        [Route("/SaveLastWallDesignName", "PUT")]
        public class SaveLastWallDesignName
        {
        }

        [Route("/GetLastWallDesignName", "GET")]
        public class GetLastWallDesignName
        {
        }
    }
}
