/*
 * Drives one jump level. The player charges by holding the mouse button, releases to jump toward a
 * randomly spawned next block, and scores when it lands inside that block's footprint. Update
 * handles charge and release, OnJump applies the impulse and roll, and OnCollisionEnter judges the
 * landing, then calls AddScore, SpawnStage, MoveCamera and Clearance in that order. CurrentStage,
 * NextStage, EnableInput and Score are shared between these steps. Progress lives in PlayerPrefs
 * under Score, LevelIndex and unlockedLevel; Start reads it, and Clearance, OnGameOver and the
 * button handlers write it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class Player : MonoBehaviour
{
    public Button contiButton;
    public Button newButton;
    public Button returnButton;
    public Image image1;
    public Text showSave;
    public Button SaveBack;

    /// <summary>
    /// Holds the highest cleared level, read from PlayerPrefs in Start; Clearance raises it to
    /// currentLevelIndex.
    /// </summary>
    public int unlockedLevel;

    public GameObject Stage;
    public GameObject[] BoxTemplates;
    public Text ScoreText;
    public GameObject Particle;
    public Transform Head;
    public Transform Body;
    public GameObject GameOver;
    public Text FinalScore;
    public Text SuccessText;
    public Button RestartButton;
    public Button RestartButton2;
    public Button NextButton;
    public Button Back;
    public Button Back2;
    public AudioSource audioSource;
    public AudioClip SuccessAudio;
    public AudioClip AddForceAudio;
    public AudioClip StartAudio;
    public AudioClip FallAudio;
    public Rigidbody Rig;

    /// <summary>
    /// Holds Time.time from when the button went down; the release subtracts it to get the charge
    /// duration.
    /// </summary>
    private float StartAddForceTime;
    private GameObject CurrentStage;
    /// <summary>
    /// Gives the horizontal impulse per second of charge, so a full 1 s charge gives 4.
    /// </summary>
    private readonly float Force = 4;
    private readonly float MaxDistance = 2.0f;
    /// <summary>
    /// The next block is always placed along +X or +Z, never in a negative direction.
    /// </summary>
    private readonly Vector3[] Directions = { new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
    /// <summary>
    /// Holds the camera's offset from the player, captured in Start; MoveCamera restores this same
    /// offset after each landing.
    /// </summary>
    private Vector3 CameraRelativePosition;
    public int Score = 0;
    /// <summary>
    /// Stays false until OnCollisionEnter sees a landing on a block, so clicks are ignored before
    /// the first landing.
    /// </summary>
    private bool EnableInput = false;
    /// <summary>
    /// Holds the start block's pose before any squash; the release tweens bring whichever block is
    /// current back to these values.
    /// </summary>
    private Vector3 StageInitPos;
    private Vector3 StageInitScale;
    private Transform NextStage;
    /// <summary>
    /// Holds the reward of the last landing; it doubles on each centred landing and falls back to 1
    /// otherwise.
    /// </summary>
    int LastReward = 1;
    /// <summary>
    /// Compared with the saved LevelIndex to decide whether to restore the score, and written as
    /// LevelIndex by ContinueClick.
    /// </summary>
    public int currentLevelIndex = 1;





    void Start()
    {
        CurrentStage = Stage;
        CameraRelativePosition = Camera.main.transform.position - transform.position;
        StageInitPos = Stage.transform.localPosition;
        StageInitScale = Stage.transform.localScale;
        // Restart reloads this level's scene, which discards the spawned blocks and the score.
        RestartButton.onClick.AddListener(() => { SceneManager.LoadScene("Level1"); });
        // Puts the centre of mass at the body's local origin.
        Rig.centerOfMass = Vector3.zero;

        // Needs CurrentStage set above, since the new block is placed relative to it.
        SpawnStage();
        PlayAudio(StartAudio);

        unlockedLevel = PlayerPrefs.GetInt("unlockedLevel");
        print("level1:" + unlockedLevel);

        if (!PlayerPrefs.HasKey("LevelIndex"))
        {
            // Creates the key on first run.
            PlayerPrefs.SetInt("LevelIndex", 0);


            PlayerPrefs.Save();//保存玩家选择(其实这一步不要也行)
        }
        int levelIndex = PlayerPrefs.GetInt("LevelIndex");
        print("issave:" + levelIndex);


        // The score is restored only when the save was made in this same level; otherwise it stays
        // 0.
        if (levelIndex == currentLevelIndex)//判断是否有进度，加载
        {
            Score = PlayerPrefs.GetInt("Score");//读取得分
            ScoreText.text = "得分：" + Score + "/100";
            print("Score：" + Score);
        }

    }

    //底部小砖块的生成
    void SpawnStage()
    {
        // Random.Range with int arguments excludes the upper bound, so any template index it
        // returns is valid.
        var obj = BoxTemplates[UnityEngine.Random.Range(0, BoxTemplates.Length)];
        NextStage = Instantiate(obj).transform;
        // The offset is 1.2 to 2.0 units along one of the two directions; picking +Z and 1.5, for
        // example, puts the block 1.5 units past the current block's centre.
        NextStage.position = CurrentStage.transform.position + Directions[UnityEngine.Random.Range(0, Directions.Length)] * UnityEngine.Random.Range(1.2f, MaxDistance);
        var size = UnityEngine.Random.Range(0.5f, 1f);
        // Width and depth share one random size between 0.5 and 1; height is fixed at 0.5.
        NextStage.transform.localScale = new Vector3(size, 0.5f, size);
        // Reading .material gives this block its own material instance, so the colour change does
        // not touch other blocks.
        NextStage.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f),
            UnityEngine.Random.Range(0f, 1f));

        
    }

    void Update()
    {

        // Wakes the body each frame after the Rig.Sleep in OnCollisionEnter.
        Rig.WakeUp();
        if (EnableInput)
        {
            if (Input.GetMouseButtonDown(0))
            {
                StartAddForceTime = Time.time;
                Particle.SetActive(true);
                PlayAudio(AddForceAudio);

            }
            // The squash runs per second while the button is held and stops once the block's y
            // scale reaches 0.4, which caps how far it compresses.
            if (Input.GetMouseButton(0) && CurrentStage.transform.localScale.y > 0.4f)
            {
                ////击打蓄力时的动画
                Body.transform.localScale += new Vector3(1.5f, -1, 1.5f) * 0.05f * Time.deltaTime;
                Head.transform.localPosition += new Vector3(0, -1, 0) * 0.1f * Time.deltaTime;
                CurrentStage.transform.localScale += new Vector3(0, -1, 0) * 0.15f * Time.deltaTime;
                CurrentStage.transform.localPosition += new Vector3(0, -1, 0) * 0.15f * Time.deltaTime;
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Input stays off until the next landing, so one press gives one jump.
                EnableInput = false;
                audioSource.Stop();//点击后停止前一个音乐
                //松开后物体的弹起动画
                float elapse = Time.time - StartAddForceTime;
                // The charge is capped at 1 second; a 0.5 s hold gives half the largest horizontal
                // impulse.
                if (elapse > 1f) elapse = 1f;
                Particle.SetActive(false);
                OnJump(elapse);
                Body.transform.DOScale(0.1f, 0.2f);
                Head.transform.DOLocalMoveY(0.29f, 0.2f);
                // Restores the squashed block using the start block's recorded height and scale.
                CurrentStage.transform.DOLocalMoveY(StageInitPos.y, 0.4f);
                CurrentStage.transform.DOScaleY(StageInitScale.y, 0.4f);
            }
        }
    }

    //跳跃
    void OnJump(float elapse)
    {
        // The direction is normalized before y is zeroed, so a height difference shortens the
        // horizontal part.
        Vector3 d = (NextStage.position - transform.position).normalized;
        d.y = 0;
        // A fixed upward impulse of 5 plus a horizontal elapse * Force; a 0.5 s charge adds 2
        // along the direction to the next block.
        Rig.AddForce(new Vector3(0f, 5, 0f) + d * elapse * Force, ForceMode.Impulse);
        //模拟翻滚效果
        if (d.x > d.z)
        {
            // The next stage lies along +X or +Z: a jump mostly along x rolls about z.
            transform.DOLocalRotate(new Vector3(0f, 0f, -360), 0.6f, RotateMode.LocalAxisAdd);
        }
        else
        {
            // Otherwise the jump rolls forward about x.
            transform.DOLocalRotate(new Vector3(-360, 0f, 0f), 0.6f, RotateMode.LocalAxisAdd);
        }
    }

    //碰撞计算
    private void OnCollisionEnter(Collision collision)
    {

        // Sleep halts the body on contact; Update wakes it again on the next frame.
        Rig.Sleep();
        // Contacts are ignored once the game-over panel is shown.
        if (GameOver.activeInHierarchy) return;
        if (!collision.transform.CompareTag("Stage"))
        {
            PlayerDie();
            return;
        }
        // RolesPos is a child of each block; moving it to the player's world position turns that
        // position into the block's local space for the test below.
        var RolesPos = collision.transform.Find("RolesPos");
        RolesPos.position = gameObject.transform.position;
        // Only a landing strictly inside ±0.5 on both local x and z counts as on the block; any
        // other landing ends the game.
        if (RolesPos.localPosition.x < 0.5f && RolesPos.localPosition.x > -0.5f)
        {
            if (RolesPos.localPosition.z < 0.5f && RolesPos.localPosition.z > -0.5f)
            {
                // Landing back on the current block re-enables input without scoring or spawning.
                if (CurrentStage != collision.gameObject)
                {
                    // Must be set before AddScore, SpawnStage and MoveCamera, because all three
                    // read the new current block.
                    CurrentStage = collision.gameObject;
                    AddScore();
                    SpawnStage();
                    MoveCamera();
                    EnableInput = true;
                    // Runs after EnableInput is set so that a clear can switch input back off.
                    Clearance();
                    PlayAudio(SuccessAudio);
                }
                else
                {
                    EnableInput = true;
                }
            }
            else
            {
                PlayerDie();
            }
        }
        else
        {
            PlayerDie();
        }

    }
    //失败
    void PlayerDie()
    {
        EnableInput = false;
        OnGameOver();
        PlayAudio(FallAudio);
    }

    //积分计算
    void AddScore()
    {
        var pos = transform.position;
        pos.y = CurrentStage.transform.position.y;

        // y was matched above, so this measures horizontal distance; within 0.1 units of the
        // block's centre counts as centred.
        if (Vector3.Distance(pos, CurrentStage.transform.position) < 0.1f)
        {
            // With doubling, centred landings after an off-centre one add 2, 4 and 8, so three in
            // a row add 14.
            LastReward <<= 1;         
        }
        else
        {
            LastReward = 1;
        }
        Score += LastReward;
        ScoreText.text = "得分：" + Score + "/100";
    }

    //摄像机移动方法
    void MoveCamera()
    {
        Camera.main.transform.DOMove(transform.position + CameraRelativePosition, 1f);
    }

    //成功关卡的判定
    public void Clearance()
    {
        // This level is cleared at 10 points.
        if (Score >= 10)
        {
            EnableInput = false;
            SuccessText.gameObject.SetActive(true);
            NextButton.gameObject.SetActive(true);
            RestartButton2.gameObject.SetActive(true);
            Back2.gameObject.SetActive(true);
            returnButton.gameObject.SetActive(false);

            //通关了下一个场景如果比未打开的关卡大则记录，下次打开自动解锁下一关

            if (currentLevelIndex > unlockedLevel)
            {
                // Runs only when this level is above the saved one, so replaying an earlier level
                // never lowers it.
                unlockedLevel = currentLevelIndex;
                PlayerPrefs.SetInt("unlockedLevel", unlockedLevel);
                PlayerPrefs.Save();
            }

        }
    }

    //失败后弹出的界面，重新开始游戏
    public void OnGameOver()
    {
        FinalScore.text = "最终得分：" + Score;
        RestartButton.gameObject.SetActive(true);
        Back.gameObject.SetActive(true);
        FinalScore.gameObject.SetActive(true);
        GameOver.SetActive(true);
        returnButton.gameObject.SetActive(false);
        // Dying wipes the saved progress, so a later continue finds nothing to restore.
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetInt("LevelIndex", 0);
        PlayerPrefs.Save();
    }

    //播放音效
    void PlayAudio(AudioClip audioClip)
    {
        // Replacing the clip cuts off whatever this source was playing.
        audioSource.clip = audioClip;
        audioSource.Play();
    }
    //返回到菜单
    public void ReturnClick()
    {
        // Input stays off while the menu overlay is shown; only a later landing turns it back on.
        EnableInput = false;
        Particle.SetActive(false);
        audioSource.Stop();
        image1.gameObject.SetActive(true);
        contiButton.gameObject.SetActive(true);
        newButton.gameObject.SetActive(true);

    }
    //开始新游戏按钮
    public void NewButtonClick()
    {

        PlayerPrefs.SetInt("LevelIndex", 0);//设置场景索引
        PlayerPrefs.SetInt("Score", 0);//设置游戏分数

        PlayerPrefs.Save();//保存玩家选择(其实这一步不要也行)

        SceneManager.LoadScene("Menu1");

    }
    //继续游戏按钮，保存玩家当前的分数
    public void ContinueClick()
    {
        // Saves the score and this level's index so that a later Start of this level can restore
        // the score.
        PlayerPrefs.SetInt("Score", Score);
        PlayerPrefs.Save();

        PlayerPrefs.SetInt("LevelIndex", currentLevelIndex);
        PlayerPrefs.Save();

        print("保存成功！");
        contiButton.gameObject.SetActive(false);
        newButton.gameObject.SetActive(false);
        showSave.gameObject.SetActive(true);
        SaveBack.gameObject.SetActive(true);
        print("保存成绩：" + Score + ";" + "保存游戏的场景：" + currentLevelIndex);
    }

}
