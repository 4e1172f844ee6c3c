// Stand-in for the "Project UV" asset script (re-projects a mesh's UVs). Rendering is not done here.
using UnityEngine;

namespace ProjectUV
{
    public class ProjectUV : MonoBehaviour
    {
        public void Project()
        {
        }
    }
}
