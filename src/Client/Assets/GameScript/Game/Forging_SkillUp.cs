/*
 * Drives the skill-upgrade view of the forging screen for the character chosen in main.char_id.
 * SetInfo fills the view from master tables and player data: skill buttons, name with quality
 * colour and star suffix, level, power and skill points. It also caches the point cap and the
 * recovery period. Update runs TimeCount each frame, which uses those cached values to show the
 * recovery countdown and add a point locally when it reaches zero. ShowLevelUp plays the tween and
 * particle feedback after a skill is upgraded.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Forging_SkillUp : MonoBehaviour
{
    public Forging_Main main;

    public Text name_text;

    public Text skillCoolTime_text;

    public GameObject lv_obj;

    public GameObject power_obj;

    public GameObject skill_obj;

    public GameObject[] skills_btn;

    private int maxSkillPoint;

    private float preSPRecoverTime;

    public ParticleSystem levelUp_Particle;

    public StarControl mStarControl;

    private bool isalreadyplus;

    /// <summary>
    /// Skill ids for the current character, one per button; SetSkillInfo indexes this array with
    /// each button's index.
    /// </summary>
    public string[] skill_data = new string[5];

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        TimeCount();
    }

    public void SetInfo()
    {
      
        var pData = main.master_Character[main.char_id];

        // Must be loaded before the loop below, since SetSkillInfo reads skill_data by button
        // index.
        skill_data = DataManager.Instance.GetCharacterSkill(main.char_id.ToString());

        for (int i = 0; i < skills_btn.Length; i++)
        {
            SetSkillInfo(i);
        }

        // The cap and recovery period cached here are read every frame by TimeCount and by
        // SetSkillPoint, so SetInfo has to run before those values mean anything.
        maxSkillPoint = GameAPI.Instance.GetPlayer_Vip_Status().vip_status.max_skill_point;
        preSPRecoverTime = main.master_VipData[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].sp_cd_time;

        var questtid = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv;
        name_text.color = CONST.characterQualityDic[
            (ENUM.CharacterQuality)main.master_QualityDisp[GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv.ToString()].equip_frame
        ];

        // The suffix is the quality star count, e.g. 3 gives "Name + 3" and 0 gives the bare name.
        int star = main.master_QualityDisp[questtid.ToString()].quality_star;

        var starString = star>0 ? " + " + star : string.Empty;
        name_text.text = Localization.GetString(pData.name.ToString()) + starString;

        mStarControl.SetAmount(DataManager.Instance.GetUnitData(main.char_id.ToString()).star_lv);

        ObjValueManager.Instance.SetText(lv_obj, "Lv.", GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].lv.ToString());

        SetPower();

        SetSkillPoint();

        PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(main.char_id);
    }

    public void SetSkillInfo(int index)
    {
        var skillBtn = skills_btn[index].GetComponent<SkillUp_Btn>();

        // Looks up the master skill row by the id at the same index, so skill_data must have at
        // least as many entries as skills_btn.
        skillBtn.skill_data = main.master_Skill[skill_data[index]];

        skillBtn.SetInfo(index);
    }

    void SetLv()
    {
        ObjValueManager.Instance.SetText(lv_obj, "Lv.", GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].lv.ToString());
    }

    void SetPower()
    {
        // The stat manager is re-initialised before each read so the power shown reflects the
        // current unit data.
        CharacterStatManager.Instance.Init();
        ObjValueManager.Instance.SetText(power_obj, Localization.GetString("036000033"), CharacterStatManager.Instance.GetPower(main.char_id).ToString());
    }

    void SetSkillPoint()
    {
        // With 0 points and a cap of 20 this shows a red "0/20"; with 5 it shows plain "5/20".
        var skillPointString = GameAPI.Instance.GetPlayer_Me().user_data.skill_point == 0 ?
            "<color=#FF0000FF>" + GameAPI.Instance.GetPlayer_Me().user_data.skill_point + "</color>" + "/" + maxSkillPoint
        : GameAPI.Instance.GetPlayer_Me().user_data.skill_point + "/" + maxSkillPoint;
        ObjValueManager.Instance.SetText(skill_obj, Localization.GetString("036000056"), skillPointString);
    }

    void TimeCount()
    {
        if (Utility.GetTimerInterval(CONST.SPTIMEKEY) > 0)
        {
            // The remainder of the elapsed interval over one recovery period gives the part of the
            // current cycle, e.g. 250 % 100 = 50.
            var spTimeInterval = Utility.GetTimerInterval(CONST.SPTIMEKEY) % preSPRecoverTime;

            if (spTimeInterval > 0 && GameAPI.Instance.GetPlayer_Me().user_data.skill_point < maxSkillPoint)
            {
                // Stores the raw interval, not the remainder, passed through Utility.LoadInt.
                GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown = Utility.LoadInt(
                    Utility.GetTimerInterval(CONST.SPTIMEKEY)
                );

                skillCoolTime_text.gameObject.SetActive(true);
                skillCoolTime_text.text = Localization.GetString(
                    "036000057",
                    Utility.GetCountdownTimeSpan(spTimeInterval).Minutes.ToString("00"),
                    Utility.GetCountdownTimeSpan(spTimeInterval).Seconds.ToString("00")
                );

                // The countdown stays at 00:00 for several frames, so isalreadyplus limits the
                // local increment to one per cycle; it is cleared once the display shows a nonzero
                // time again.
                if(Utility.GetCountdownTimeSpan(spTimeInterval).Minutes == 0 &&
                    Utility.GetCountdownTimeSpan(spTimeInterval).Seconds == 0)
                {
                    if(!isalreadyplus)
                    {
                        GameAPI.Instance.GetPlayer_Me().user_data.skill_point++;
                        SetSkillPoint();
                        isalreadyplus = true;
                    }
                }
                else
                {
                    isalreadyplus = false;
                }
                    
            }
            else
            {
                // Hidden when points are at the cap or the remainder is zero.
                skillCoolTime_text.gameObject.SetActive(false);
            }
        }
        else
        {
            skillCoolTime_text.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tween and the particle start independently; the particle is placed at mobj and plays at
    /// once, not inside the sequence.
    /// </summary>
    public void ShowLevelUp(GameObject mobj,GameObject targetskillBtn)
    {
        var tweenSequence = DOTween.Sequence();
        // The skill level display and the power display scale up to 1.2 together over 0.3 s, then
        // scale back to normal over another 0.3 s.
        tweenSequence.Append(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.DOScale(new Vector3(1.2f,1.2f,1f), 0.3f));
        tweenSequence.Join(power_obj.transform.DOScale(new Vector3(1.2f,1.2f,1f), 0.3f));
        // At 0.1 s, part way through the scale-up, both gradients on the power display and the
        // skill level text colour switch to their highlight values.
        tweenSequence.InsertCallback(0.1f, ()=>{
            power_obj.SetActive(false);

            power_obj.GetComponent<TextGradient>("Title_Text").topColor = new Color(1f, 0.941176f, 0.003921f);
            power_obj.GetComponent<TextGradient>("Title_Text").bottomColor = new Color(0.588235f, 1f, 0.364298f);

            power_obj.GetComponent<TextGradient>("Value_Text").topColor = new Color(1f, 0.941176f, 0.003921f);
            power_obj.GetComponent<TextGradient>("Value_Text").bottomColor = new Color(0.588235f, 1f, 0.364298f);

            targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.GetComponent<Text>("SkillLevel_Text").color = 
               new Color(126f / 255f, 1f, 100f / 255f);

            power_obj.SetActive(true);
        });
        tweenSequence.Append(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.DOScale(Vector3.one, 0.3f));
        tweenSequence.Join(power_obj.transform.DOScale(Vector3.one, 0.3f));
        // Runs after the scale-back and restores the power gradients and sets the skill level text
        // to white, so repeated upgrades start from the same look.
        tweenSequence.AppendCallback(()=>{

            power_obj.SetActive(false);

            power_obj.GetComponent<TextGradient>("Title_Text").topColor = new Color(1f, 0.941176f, 0.003921f);
            power_obj.GetComponent<TextGradient>("Title_Text").bottomColor = new Color(238f / 255f, 48f / 255f, 61f / 255f);

            power_obj.GetComponent<TextGradient>("Value_Text").topColor = new Color(1f, 0.941176f, 0.003921f);
            power_obj.GetComponent<TextGradient>("Value_Text").bottomColor = new Color(238f / 255f, 48f / 255f, 61f / 255f);

            targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.GetComponent<Text>("SkillLevel_Text").color = Color.white;

            power_obj.SetActive(true);

            return;
        });

        levelUp_Particle.gameObject.transform.position = mobj.transform.position;

        levelUp_Particle.gameObject.SetActive(true);

        levelUp_Particle.Play();
    }
}
