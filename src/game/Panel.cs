using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using game;

namespace game
{
    public class Panel : MonoBehaviour
    {
        #region===============/static member/===============
        /// Нужно для корректной обработки нажатия кнопки назад
        /// Так, например , кнопка назад, которая закрывает все панели при старте не должна закрывать панели
        /// Либо асимметричные экраны (новости), должны закрываться, но не все
        static List<Panel> AllPanels = new List<Panel>();
        public static bool isIgnorEsc = false;

        public static void CloseCurentPanel()
        {
            if (isIgnorEsc == true)
                return;

            foreach (Panel el in AllPanels)
            {
                if (el.isCurent == true)
                {
                    el.Close();
                    break;
                }
            }
        }

        private bool isChildIsActiv = false;

        public GameObject ButtonHolder;

        //в инспекторе указывается панель, при закрытии которой оключится данная панель
        [SerializeField]
        Panel Parent;

        Button[] selfButtons;

        /// Возвращает значение true, если текущая панель активна и ее дочерние панели неактивны
        public bool isCurent
        {
            get
            {
                //(isChildIsActiv == false) - флаг ставится у родительской панели на время, когда активна дочерняя(Open, Close)
                //(gameObject.activeSelf == true) - панель отображается на экране
                if (gameObject.activeSelf == true && isChildIsActiv == false)
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region===============/object member/===============
        /// Необходимо вернуть родительскую панель после закрытия дочерней
        public Panel GetParent()
        {
            return Parent;
        }

        void Start()
        {
            bool isFirstStart = false;

            //убрать все null объекты
            isChildIsActiv = false;
            foreach (Panel el in AllPanels)
            {
                if (el == null)
                {
                    isFirstStart = true;
                    break;
                }
            }
            if (isFirstStart == true)
                AllPanels.Clear();

            AllPanels.Add(this);

            if (ButtonHolder)
            {
                selfButtons = ButtonHolder.GetComponentsInChildren<Button>();
            }
            else
            {
                selfButtons = gameObject.GetComponentsInChildren<Button>();
            }
                

            if (selfButtons == null)
                selfButtons = new Button[0];

            Debug.Log("Panel " + gameObject.name + "have button count " + selfButtons.Length);
        }

        // Активация дочерней панели или родительской по кнопке выхода
        public void Open()
        {
            // Панель может быть активирована, только если активна ее родительская панель
            if (Parent.isCurent == false)
                return;

            //отмечаем, что открыта дочерняя панель
            Parent.isChildIsActiv = true;

            //обрабатываем в два шага, что бы не было смены значения в одном обходном цикле
            Parent.setSelfButtonInteraction(false);
            setSelfButtonInteraction(true);

            gameObject.SetActive(true);
        }

        // Дективация дочерней панели или родительской по кнопке выхода
        public void Close()
        {
            // Панель может быть деактивирована, только если она активна
            if (isCurent == false)
                return;

            //отмечаем, что пометка дочерней панели снята
            Parent.isChildIsActiv = false;

            Parent.Open();
            gameObject.SetActive(false);

            //обрабатываем в два шага, что бы не было смены значения в одном обходном цикле
            setSelfButtonInteraction(false);
            Parent.setSelfButtonInteraction(true);
        }

        private void setSelfButtonInteraction(bool isOn)
        {
            if (selfButtons == null)
                Start();

            foreach (Button el in selfButtons)
            {
                el.interactable = isOn;
            }
        }

        #endregion
    }
}
