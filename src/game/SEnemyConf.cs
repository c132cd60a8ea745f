/*
 * Holds one enemy setting; the private constructor starts place_pos and timing at minus one,
 * zeroes the limits, first_ready and stop_object_pos, and empties the type and object names.
 */
namespace game
{
    public class SEnemyConf
    {
        private int place_pos;
        private int timing;
        private string enemy_type;
        private int limit;
        private int full_limit;
        private int first_ready;
        private string need_object;
        private string stop_object;
        private int stop_object_pos;

        private SEnemyConf() {
            place_pos = -1;
            timing = -1;
            limit = 0;
            full_limit = 0;
            first_ready = 0;
            enemy_type = string.Empty;
            need_object = string.Empty;
            stop_object = string.Empty;
            stop_object_pos = 0;
        }
    } // SEnemyConf class
} // game namespace
