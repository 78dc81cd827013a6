/*
 * Lays out pooled images on an ellipse around centerObj and rotates them one slot per arrow click.
 * Setting stores the layout values and calls SetObj. SetObj precomputes one Ellipse slot per key
 * and spawns an image at each slot, naming it with its slot index. Move reads each name to find
 * the image's slot, tweens the image along the curve to the neighbouring slot and renames it on
 * arrival. When every image has arrived, Move reports through onMoved the key of the sprite now in
 * slot "0".
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EllipseMove : MonoBehaviour
{
    private bool isMoveing = false;                                 // 是否正在移動
    private GameObject centerObj;
    private string[] obj_key_array;
    private string[] sprite_name_array;
    private int small_circle_radius;
    private int big_circle_radius;
    private float move_anitmation_time;
    private float smallist_alpha;
    private float smallist_scale;
    private List<GameObject> obj_list = new List<GameObject>();
    private const string ELLIPSE_OBJECT_TAG = "ELLIPSE_OBJECT_TAG";
    /// <summary>
    /// Slot layout indexed by slot number. Images move between slots, but each slot's geometry
    /// stays fixed once SetObj has built it.
    /// </summary>
    private Ellipse[] ellipseArray;
    private int moved_count;

    public delegate void StarToMoved();
    public StarToMoved startMove;
    public delegate void OnMoved(string targetObjName);
    public OnMoved onMoved;

    public RawImage titleRawImage;
    public GameObject left_arrow_btn_obj;
    public GameObject right_arrow_btn_obj;

    public bool IsMoving
    {
        get
        {
            return isMoveing;
        }

        set
        {
            isMoveing = value;
        }
    }

    
    /// <summary>
    /// One slot on the ellipse. angle is in degrees, and scale and alpha are the values an image
    /// takes on while it sits in this slot.
    /// </summary>
    private class Ellipse
    {
        public int index;
        public float angle;
        public float x_position;
        public float y_position;
        public float scale;
        public float alpha;
        public string obj_key;
        public string sprite_name;

        public Ellipse(int _index, float _angle, float _x_position, float _y_position, float _scale, float _alpha, string _obj_key, string _sprite_name)
        {
            index = _index;
            angle = _angle;
            x_position = _x_position;
            y_position = _y_position;
            scale = _scale;
            alpha = _alpha;
            obj_key = _obj_key;
            sprite_name = _sprite_name;
        }
    }

    public void Setting(GameObject _centerObj, string[] _obj_key_array, string[] _sprite_name_array, int _small_circle_radius, int _big_circle_radius, float _move_anitmation_time, float _smallist_alpha, float _smallist_scale)
    {
        centerObj = _centerObj;
        obj_key_array = _obj_key_array;
        sprite_name_array = _sprite_name_array;
        small_circle_radius = _small_circle_radius;
        big_circle_radius = _big_circle_radius;
        move_anitmation_time = _move_anitmation_time;
        smallist_alpha = _smallist_alpha;
        smallist_scale = _smallist_scale;
        SetObj();
    }

    void Awake()
    {
        EventListener.Get(left_arrow_btn_obj).onClick = OnClickFunction;
        EventListener.Get(right_arrow_btn_obj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        if (clickedObj == left_arrow_btn_obj)
        {
            Move(true);
        }
        else if (clickedObj == right_arrow_btn_obj)
        {
            Move(false);
        }
    }

    public void SetObj()
    {
        ellipseArray = new Ellipse[obj_key_array.Length];

        float _angle;
        float _x_position;
        float _y_position;
        float _scale;
        float _alpha;
        // Slot 0 starts at -90 degrees, where sin is -1, so it sits directly below centerObj at
        // the front. Later slots follow at increasing angles in steps of 360 / count degrees.
        float _start_angle = -90;
        // Slot _order is the one farthest from slot 0. Scale and alpha shrink in even steps from 1
        // at slot 0 down to smallist_scale and smallist_alpha there.
        int _order = obj_key_array.Length / 2;
        float _reduction_scale_unit = (1 - smallist_scale) / _order;
        float _degression_alpha_unit = (1 - smallist_alpha) / _order;

        int _sort_count = _order;
        for (int i = 0; i < obj_key_array.Length; i++)
        {
            _angle = _start_angle / 180 * Mathf.PI;
            _x_position = centerObj.transform.localPosition.x + big_circle_radius * Mathf.Cos(_angle);
            _y_position = centerObj.transform.localPosition.y + small_circle_radius * Mathf.Sin(_angle);
            // Slots past the farthest one mirror the near side by using the distance count - i.
            // With 6 keys, _order is 3: slots 1 and 5 share scale 1 - unit, slots 2 and 4 share 1
            // - 2 * unit, and slot 3 gets smallist_scale.
            if (i <= _sort_count)
            {
                _scale = 1 - _reduction_scale_unit * i;
                _alpha = 1 - _degression_alpha_unit * i;
            }
            else
            {
                _scale = 1 - _reduction_scale_unit * (obj_key_array.Length - i);
                _alpha = 1 - _degression_alpha_unit * (obj_key_array.Length - i);
            }

            ellipseArray[i] = new Ellipse(i, _start_angle, _x_position, _y_position, _scale, _alpha, obj_key_array[i], sprite_name_array[i]);

            _start_angle += 360 / sprite_name_array.Length;

            GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ELLIPSE_OBJECT_TAG, centerObj, obj_list);
            _obj.transform.SetParent(this.gameObject.transform);
            _obj.name = i.ToString();
            _obj.transform.localPosition = new Vector3(_x_position, _y_position, 0);
            ElneRo.Utility.SetAlpha(_obj.transform, _alpha);
            _obj.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(sprite_name_array[i]);
            _obj.GetComponent<Image>().SetNativeSize();
            _obj.transform.localScale = new Vector3(_scale, _scale, 1);
            _obj.SetActive(true);
        }
    }

    private void Move(bool turn_left = true)
    {
        // Clicks that arrive during an animation are dropped, so an image never receives two
        // overlapping moves.
        if (IsMoving)
        {
            return;
        }

        if (startMove != null)
            startMove.Invoke();
        IsMoving = true;
        moved_count = 0;

        int _next_object_offset;  // 當ellipse物件左移時, index要 +1, 右移時, index要 +sprite_name_array.Length - 1 (等價於 -1)
        if (turn_left)
        {
            _next_object_offset = 1;
        }
        else
        {
            _next_object_offset = sprite_name_array.Length - 1;
        }

        // title影片
        if (titleRawImage != null)
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(titleRawImage.DOColor(new Color(1, 1, 1, 0), move_anitmation_time));
        }

        foreach (var each in obj_list)
        {
            Sequence seq = DOTween.Sequence();
            Image _img = each.GetComponent<Image>();

            int _this_object_current_index = ElneRo.Utility.LoadInt(each.name);
            // Wraps the target index once. With 4 slots, turning left from slot 3 gives 3 + 1 - 4
            // = 0.
            int _target_index = (_this_object_current_index + _next_object_offset) >= sprite_name_array.Length ? (_this_object_current_index + _next_object_offset) - sprite_name_array.Length : (_this_object_current_index + _next_object_offset);
            // The last slot's angle is shifted down by 360 so that every image turns the same way.
            // With 4 slots at -90, 0, 90 and 180 degrees, turning left takes slot 3 from -180 to
            // -90 instead of sweeping back from 180.
            float _current_angle = _this_object_current_index == ellipseArray.Length - 1 ? ellipseArray[_this_object_current_index].angle - 360 : ellipseArray[_this_object_current_index].angle;
            float _target_angle = ellipseArray[_target_index].angle;
            // Turning right undoes that shift for the last slot, so slot 3 goes from 180 to 90. It
            // shifts slot 0's target down by 360 instead, so slot 0 goes from -90 to -180 rather
            // than forward to 180.
            if (!turn_left)
            {
                if (_this_object_current_index == ellipseArray.Length - 1)
                    _current_angle = 360 + _current_angle;
                if (_this_object_current_index == 0)
                    _target_angle = _target_angle - 360;
            }
            // The tween drives only _current_angle, which is declared fresh for each image in this
            // loop. OnUpdate turns that angle into a point on the ellipse every frame, so images
            // follow the curve rather than a straight line, while alpha and scale tween to the
            // target slot's values.
            seq
                .Append(DOTween.To(() => _current_angle, x => _current_angle = x, _target_angle, move_anitmation_time))
                .OnUpdate(
                () =>
                {
                    var _angle = _current_angle / 180 * Mathf.PI;
                    var _x_position = centerObj.transform.localPosition.x + big_circle_radius * Mathf.Cos(_angle);
                    var _y_position = centerObj.transform.localPosition.y + small_circle_radius * Mathf.Sin(_angle);
                    each.transform.localPosition = new Vector3(_x_position, _y_position, 0);
                })
                .Join(_img.DOColor(new Color(1, 1, 1, ellipseArray[_target_index].alpha), move_anitmation_time))
                .Join(each.transform.DOScale(new Vector3(ellipseArray[_target_index].scale, ellipseArray[_target_index].scale, 1), move_anitmation_time))
                .AppendCallback(
                () =>
                {
                    // Renaming on arrival keeps each image's name equal to its slot index for the
                    // next move.
                    each.name = _target_index.ToString();
                    moved_count++;
                    if (moved_count == obj_list.Count)
                    {
                        IsMoving = false;
                        moved_count = 0;
                        if (onMoved != null)
                        {
                            // Child "0" is the image now at the front slot. Its sprite name is
                            // matched against ellipseArray to recover the key, and onMoved is
                            // skipped if no entry matches.
                            var _on_front_sprite_name = this.gameObject.transform.Find("0").GetComponent<Image>().sprite.name;
                            foreach (var ellipse in ellipseArray)
                            {
                                if (ellipse.sprite_name == _on_front_sprite_name)
                                {
                                    onMoved.Invoke(ellipse.obj_key);
                                    break;
                                }
                            }
                        }
                    }
                });
        }
    }

    public void Reset()
    {
        // Returns the spawned images to the pool. ellipseArray keeps its entries until SetObj
        // rebuilds it.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ELLIPSE_OBJECT_TAG, obj_list);
    }

    /// <summary>
    /// Swaps the sprite of the front-slot image when it differs from spriteName. The first Ellipse
    /// entry holding the old sprite name is renamed to spriteName, so the front-sprite lookup at
    /// the end of Move still finds its key.
    /// </summary>
    public void CheckRefreshSprite(string spriteName)
    {
        var _img = this.gameObject.transform.Find("0").gameObject.GetComponent<Image>();
        
        if (_img.sprite.name != spriteName)
        {
            foreach (var ellipse in ellipseArray)
            {
                if (ellipse.sprite_name == _img.sprite.name)
                {
                    ellipse.sprite_name = spriteName;
                    break;
                }
            }
            _img.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        }
    }
}
