/*
 * Reorders a list of unit GameObjects in the hierarchy by one sorting criterion chosen from a
 * pop-up of buttons. Each object's name must be a unit id, because the order comes from that id's
 * position in a list from SortUnitByType. The party sort puts the ids from partyList first and
 * then the remaining owned units; the other sorts rank owned units by one stat, highest first. The
 * selected criterion is stored on GameManager, and a highlight is moved onto the chosen button.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace ElneRo {
    //角色排序用的Class
    public class SortList : MonoBehaviour {
        public GameObject sort_btn;
        public GameObject sortClose_btn;
        public GameObject sortByUseing_btn;
        public GameObject sortByPower_btn;
        public GameObject sortByRare_btn;
        public GameObject sortByLv_btn;
        public GameObject sortByStar_btn;
        public GameObject sortByQuality_btn;

        /// <summary>
        /// The objects being sorted; SortByType replaces this list with a reordered copy.
        /// </summary>
        private List<GameObject> objList;

        public Transform selectEffect_trans;
        public RectTransform sortUI_rectTrans;

        /// <summary>
        /// Unit ids in the current party, supplied through UpdatePartyList and used as the priority
        /// list for the party sort.
        /// </summary>
        private int[] partyList;

        private void Start() {
            RegisterBtnEvent();
            SetUILocalizationLabel();
        }

        /// <summary>
        /// 初始化目標物件
        /// </summary>
        public void SetTargetObjList(List<GameObject> _targetList) {
            objList = _targetList;
            // Applies the party sort immediately. If UpdatePartyList has not run yet, partyList is
            // null and the hierarchy order stays as it was (see SortUnitByType and SortByType).
            SortByType(ENUM.SORT_TYPE.Party, sortByUseing_btn.transform, partyList);
        }

        public void UpdatePartyList(int[] _list) {
            partyList = _list;
        }

        /// <summary>
        /// 註冊按鈕的event
        /// </summary>
        private void RegisterBtnEvent() {
            EventListener.Get(sort_btn).onClick = OnClick;
            EventListener.Get(sortClose_btn).onClick = OnClick;
            EventListener.Get(sortByUseing_btn).onClick = OnClick;
            EventListener.Get(sortByPower_btn).onClick = OnClick;
            EventListener.Get(sortByRare_btn).onClick = OnClick;
            EventListener.Get(sortByLv_btn).onClick = OnClick;
            EventListener.Get(sortByStar_btn).onClick = OnClick;
            EventListener.Get(sortByQuality_btn).onClick = OnClick;
        }

        /// <summary>
        /// 設定本地化文字
        /// </summary>
        private void SetUILocalizationLabel() {
            Utility.GetComponent<Text>(sortByUseing_btn, "Btn_Text").text = Localization.GetString("036000042");
            Utility.GetComponent<Text>(sortByPower_btn, "Btn_Text").text = Localization.GetString("036000043");
            Utility.GetComponent<Text>(sortByRare_btn, "Btn_Text").text = Localization.GetString("036000044");
            Utility.GetComponent<Text>(sortByLv_btn, "Btn_Text").text = Localization.GetString("036000045");
            Utility.GetComponent<Text>(sortByStar_btn, "Btn_Text").text = Localization.GetString("036000046");
            Utility.GetComponent<Text>(sortByQuality_btn, "Btn_Text").text = Localization.GetString("036000047");
        }

        /// <summary>
        /// 開關排序介面
        /// </summary>
        /// <param name="_isShow">是否打開</param>
        private void ShowSortUI(bool _isShow) {
            // Opens by scaling from zero to one with an overshoot ease, and closes with the
            // reverse, over 0.25 seconds.
            Vector3 _scale = _isShow ? Vector3.one : Vector3.zero;
            Ease _ease = _isShow ? Ease.OutBack : Ease.InBack;
            sortUI_rectTrans.DOScale(_scale, 0.25f).SetEase(_ease);
        }

        /// <summary>
        /// 排序主方法
        /// </summary>
        /// <param name="_type">判斷是何種排序</param>
        /// <param name="_targetList">優先排在前面的角色id</param>
        public List<string> SortUnitByType(ENUM.SORT_TYPE _type, int[] _targetList = null) {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            List<string> _list = new List<string>();

            if(_targetList != null) {
                for(int i = 0; i < _targetList.Length; i++) {
                    _list.Add(_targetList[i].ToString());
                }

                foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                    if(!_list.Contains(k)) {
                        _list.Add(k);
                    }
                }

                return _list;
            }

            // Party has no case here, so calling with Party and a null target list leaves the
            // dictionary empty and returns an empty list.
            switch(_type) {
                case ENUM.SORT_TYPE.Power:
                    foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                        dic.Add(k, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[k].power);
                    }
                    break;

                case ENUM.SORT_TYPE.Rarity:
                    foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                        // Rarity is derived from the character talent value through DataManager
                        // rather than from the unit data.
                        dic.Add(k, (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(k));
                    }
                    break;

                case ENUM.SORT_TYPE.Level:
                    foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                        dic.Add(k, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[k].lv);
                    }
                    break;

                case ENUM.SORT_TYPE.Starlevel:
                    foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                        dic.Add(k, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[k].star_lv);
                    }
                    break;

                case ENUM.SORT_TYPE.Quality:
                    foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
                        dic.Add(k, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[k].quality_lv);
                    }
                    break;
            }

            // OrderByDescending is stable, so units with equal values keep the dictionary's
            // enumeration order. Example: powers {a:500, b:800, c:500} give b, a, c.
            var sortList = dic.OrderByDescending(pair => pair.Value);

            foreach(KeyValuePair<string, int> kvp in sortList) {
                _list.Add(kvp.Key);
            }

            return _list;
        }

        /// <summary>
        /// 選取顯示
        /// </summary>
        /// <param name="_type">選取類別</param>
        /// <param name="_targetBtn">保存對應按鈕的item</param>
        private void ShowSelect(ENUM.SORT_TYPE _type, Transform _targetBtn) {
            // Reparents the highlight under the chosen button and resets its local position and
            // scale so it sits exactly on that button.
            selectEffect_trans.parent = _targetBtn;
            selectEffect_trans.localPosition = Vector3.zero;
            selectEffect_trans.localScale = Vector3.one;
        }

        /// <summary>
        /// 依排序類別排列指定列表
        /// </summary>
        /// <param name="_type">排序類別</param>
        /// <param name="_tabBtn">索引項Transform</param>
        /// <param name="_list">要排序的物件列表</param>
        private void SortByType(ENUM.SORT_TYPE _type, Transform _tabBtn, int[] _list = null) {
            // The chosen type is stored globally on GameManager before the sort is applied.
            MonoBehaviourSingleton<GameManager>.Instance.SortType = _type;
            ShowSelect(_type, _tabBtn);

            List<string> sortData = SortUnitByType(_type, _list);

            // Each object is ranked by where its name appears in sortData. A name that is absent
            // gets -1 and moves to the front; because OrderBy is stable, an empty sortData leaves
            // the order unchanged.
            objList = objList.OrderBy(obj => sortData.IndexOf(obj.name)).ToList();

            for(int i = 0; i < objList.Count; i++) {
                // Writes the new order into the hierarchy so that the layout shows the objects in
                // sorted sequence.
                objList[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// 做外部傳入的event
        /// </summary>
        /// <param name="_btn">按鈕</param>
        private void OnClick(GameObject _btn) {
            if(_btn == sort_btn) {
                ShowSortUI(true);
            }
            else if(_btn == sortClose_btn) {
                ShowSortUI(false);
            }
            else if(_btn == sortByUseing_btn) {
                // Only the party button passes partyList; the stat buttons pass null so that
                // SortUnitByType takes the stat branch.
                SortByType(ENUM.SORT_TYPE.Party, _btn.transform, partyList);
            }
            else if(_btn == sortByPower_btn) {
                SortByType(ENUM.SORT_TYPE.Power, _btn.transform);
            }
            else if(_btn == sortByRare_btn) {
                SortByType(ENUM.SORT_TYPE.Rarity, _btn.transform);
            }
            else if(_btn == sortByLv_btn) {
                SortByType(ENUM.SORT_TYPE.Level, _btn.transform);
            }
            else if(_btn == sortByStar_btn) {
                SortByType(ENUM.SORT_TYPE.Starlevel, _btn.transform);
            }
            else if(_btn == sortByQuality_btn) {
                SortByType(ENUM.SORT_TYPE.Quality, _btn.transform);
            }
        }
    }
}
