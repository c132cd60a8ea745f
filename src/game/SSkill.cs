using UnityEngine;

namespace game
{
    public class SSkill
    {
        private string name;
        private int timing; // Начальный кулдаун
        private int work_time; // Длительность действия способности на игрока
        private int current_timer;
        private Vector3 button_bound; // размер кнопки

        private SSkill() {
            name = string.Empty;
            timing = 0;
            work_time = 0;
            current_timer = 0;
            button_bound = new Vector3(1.0f, 1.0f, 1.0f);
        }
    } // SSkill class
} // game namespace
