/*
 * Holds one set of award settings; the private constructor fills every text field with an empty
 * string and sets g, s and b to zero.
 */
namespace game
{
    public class CAwardConfig
    {
        private string level;
        private string file_path;
        private string name_title;
        private int g;
        private int s;
        private int b;
        private string file_path_g;
        private string file_path_s;
        private string file_path_b;
        private int accumulate;

        private CAwardConfig() {
            level = string.Empty;
            file_path = string.Empty;
            name_title = string.Empty;
            g = 0;
            s = 0;
            b = 0;
            file_path_g = string.Empty;
            file_path_s = string.Empty;
            file_path_b = string.Empty;
            // Accumulate is the only field that starts at one rather than zero or empty.
            accumulate = 1;
        }
    } // CAwardConfig class
} // game namespace
