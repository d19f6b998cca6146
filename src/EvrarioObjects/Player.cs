/*
 * Backend player object; AuthDetails.SaveAuth reads only its objectID.
 */
namespace EvrarioObjects
{
    public class Player
    {
        public string objectID;
    }
}
