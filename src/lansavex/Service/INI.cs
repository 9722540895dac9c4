/*
 * Keeps only the path passed to its constructor, nothing more.
 */
namespace lansavex.Service
{
    public class INI
    {
        public string path;

        public INI(string path)
        {
            this.path = path;
        }
    }
}
