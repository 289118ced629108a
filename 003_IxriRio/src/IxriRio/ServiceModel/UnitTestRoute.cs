using ServiceStack;

namespace IxriRio.ServiceModel
{
    /// <summary>
    /// Service check: answers "Unit Testing".
    /// </summary>
    [Route("/UnitTest", "ANY")]
    public class UnitTestRoute
    {
    }
}
