/*
 * Runs a harder variant of the jump level in Player: blocks spawn farther away (2.2 to 4 units),
 * the charge is capped at 2 seconds, and 6 points clear the level. Update charges and releases the
 * jump, OnJump applies the impulse and roll, and OnCollisionEnter scores a landing inside the next
 * block, then spawns the following block, moves the camera and checks for a clear. Start restores
 * the saved Score only when the saved LevelIndex equals currentLevelIndex, and dying resets both
 * keys. Clearance here shows the win image and leaves unlockedLevel unchanged.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class Player2 : MonoBehaviour
{
    public Button contiButton;
    public Button newButton;
    public Button returnButton;
    public Image image1;
    public Text showSave;
    public Button SaveBack;

    /// <summary>
    /// Read from PlayerPrefs in Start; nothing in this class writes it back.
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
    public Image win;
    public Button RestartButton;
    public Button RestartButton2;
    public Button Back;
    public Button Back2;
    public AudioSource audioSource;
    public AudioClip SuccessAudio;
    public AudioClip AddForceAudio;
    public AudioClip StartAudio;
    public AudioClip FallAudio;
    public Rigidbody Rig;

    private float StartAddForceTime;
    private GameObject CurrentStage;
    private readonly float Force = 4;
    /// <summary>
    /// Sets the upper bound of the spawn distance; with the 2.2 lower bound in SpawnStage, blocks
    /// land 2.2 to 4 units away.
    /// </summary>
    private readonly float MaxDistance = 4.0f;
    private readonly Vector3[] Directions = { new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
    private Vector3 CameraRelativePosition;
    public int Score = 0;
    private bool EnableInput = false;
    private Vector3 StageInitPos;
    private Vector3 StageInitScale;
    private Transform NextStage;
    /// <summary>
    /// Holds the reward of the previous landing: 1 after an off-centre landing, doubled on each
    /// centred one.
    /// </summary>
    int LastReward = 1;
    /// <summary>
    /// This default index is saved and matched against LevelIndex for this level; the menu's
    /// ContinueClick loads scene Level2 for index 3.
    /// </summary>
    public int currentLevelIndex = 3;

    void Start()
    {
        CurrentStage = Stage;
        // The offset is recorded before anything moves; MoveCamera re-applies it after each
        // landing.
        CameraRelativePosition = Camera.main.transform.position - transform.position;
        // Records the start block's pose before any squash, used to restore whichever block is
        // current after a release.
        StageInitPos = Stage.transform.localPosition;
        StageInitScale = Stage.transform.localScale;
        // Reloading the scene rebuilds the blocks and resets the score.
        RestartButton.onClick.AddListener(() => { SceneManager.LoadScene("Level2"); });
        Rig.centerOfMass = Vector3.zero;

        // Spawns the first target next to the start block, so it needs CurrentStage set above.
        SpawnStage();
        PlayAudio(StartAudio);

        unlockedLevel = PlayerPrefs.GetInt("unlockedLevel");
        if (!PlayerPrefs.HasKey("LevelIndex"))
        {
            PlayerPrefs.SetInt("LevelIndex", 0);


            PlayerPrefs.Save();//保存玩家选择(其实这一步不要也行)
        }
        int levelIndex = PlayerPrefs.GetInt("LevelIndex");
        print("issave:" + levelIndex);


        // Restores only a save made in this level; otherwise Score stays 0.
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
        var obj = BoxTemplates[UnityEngine.Random.Range(0, BoxTemplates.Length)];
        NextStage = Instantiate(obj).transform;
        // The offset is 2.2 to 4 units along +X or +Z; picking +X and 3, for example, places the
        // block 3 units past the current block's centre.
        NextStage.position = CurrentStage.transform.position + Directions[UnityEngine.Random.Range(0, Directions.Length)] * UnityEngine.Random.Range(2.2f, MaxDistance);
        var size = UnityEngine.Random.Range(0.5f, 1f);
        // One random size sets width and depth (0.5 to 1); height is fixed at 0.5.
        NextStage.transform.localScale = new Vector3(size, 0.5f, size);
        NextStage.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f),
            UnityEngine.Random.Range(0f, 1f));
        
    }

    void Update()
    {

        // Undoes the Rig.Sleep from OnCollisionEnter each frame.
        Rig.WakeUp();
        if (EnableInput)
        {
            if (Input.GetMouseButtonDown(0))
            {
                StartAddForceTime = Time.time;
                Particle.SetActive(true);
                PlayAudio(AddForceAudio);

            }
            // Held input squashes the player and the block per second until the block's y scale
            // falls to 0.4.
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
                // Cleared so that a single press gives a single jump; the next landing turns input
                // on again.
                EnableInput = false;
                audioSource.Stop();//点击后停止前一个音乐
                //松开后物体的弹起动画
                float elapse = Time.time - StartAddForceTime;
                // Capped at 2 seconds, so the horizontal impulse reaches at most 8.
                if (elapse > 2f) elapse = 2f;
                Particle.SetActive(false);
                OnJump(elapse);
                Body.transform.DOScale(0.1f, 0.2f);
                Head.transform.DOLocalMoveY(0.29f, 0.2f);
                // Tweens the current block back to the start block's recorded height and y scale.
                CurrentStage.transform.DOLocalMoveY(StageInitPos.y, 0.4f);
                CurrentStage.transform.DOScaleY(StageInitScale.y, 0.4f);
            }
        }
    }

    //跳跃
    void OnJump(float elapse)
    {
        Vector3 d = (NextStage.position - transform.position).normalized;
        d.y = 0;
        // Gives an upward impulse of 5 plus elapse * Force sideways; a 1.5 s charge gives 6 toward
        // the next block.
        Rig.AddForce(new Vector3(0f, 5, 0f) + d * elapse * Force, ForceMode.Impulse);
        //模拟翻滚效果
        if (d.x > d.z)
        {
            transform.DOLocalRotate(new Vector3(0f, 0f, -360), 0.6f, RotateMode.LocalAxisAdd);
        }
        else
        {
            transform.DOLocalRotate(new Vector3(-360, 0f, 0f), 0.6f, RotateMode.LocalAxisAdd);
        }
    }

    //碰撞计算
    private void OnCollisionEnter(Collision collision)
    {

        Rig.Sleep();
        // Once the game-over panel is up, further contacts are ignored.
        if (GameOver.activeInHierarchy) return;
        if (!collision.transform.CompareTag("Stage"))
        {
            PlayerDie();
            return;
        }
        // The RolesPos child is moved to the player's world position so its localPosition gives
        // the landing point in the block's own space.
        var RolesPos = collision.transform.Find("RolesPos");
        RolesPos.position = gameObject.transform.position;
        // Local x and z must both lie strictly within ±0.5; otherwise the landing counts as a
        // fall.
        if (RolesPos.localPosition.x < 0.5f && RolesPos.localPosition.x > -0.5f)
        {
            if (RolesPos.localPosition.z < 0.5f && RolesPos.localPosition.z > -0.5f)
            {
                // Settling back onto the current block only re-enables input.
                if (CurrentStage != collision.gameObject)
                {
                    // Set first because AddScore, SpawnStage and MoveCamera all use the new block.
                    CurrentStage = collision.gameObject;
                    AddScore();
                    SpawnStage();
                    MoveCamera();
                    EnableInput = true;
                    // Called after EnableInput is set so that a clear can turn input back off.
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

        // y was matched above, so this tests whether the horizontal distance to the block's centre
        // is within 0.1.
        if (Vector3.Distance(pos, CurrentStage.transform.position) < 0.1f)
        {
            // Starting from 1, three centred landings add 2, 4 and 8.
            LastReward <<= 1;
            print("跳到中心，分数翻倍");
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

    //失败后弹出的界面，重新开始游戏
    public void OnGameOver()
    {
        FinalScore.text = "最终得分：" + Score;
        RestartButton.gameObject.SetActive(true);
        Back.gameObject.SetActive(true);
        FinalScore.gameObject.SetActive(true);
        GameOver.SetActive(true);
        returnButton.gameObject.SetActive(false);
        // Progress is cleared on death, so the menu's continue finds no save for any level.
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetInt("LevelIndex", 0);
        PlayerPrefs.Save();
    }

    //播放音效
    void PlayAudio(AudioClip audioClip)
    {
        // Assigning a new clip stops the previous one.
        audioSource.clip = audioClip;
        audioSource.Play();
    }
    //成功关卡的判定
    public void Clearance()
    {
        // Six points clear this level.
        if (Score >= 6)
        {
            EnableInput = false;
            win.gameObject.SetActive(true);
            RestartButton2.gameObject.SetActive(true);
            Back2.gameObject.SetActive(true);
            returnButton.gameObject.SetActive(false);
        }


    }
    //返回到菜单
    public void ReturnClick()
    {
        // Input stays off while the menu overlay is shown.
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

        // Does the same reset as the menu's new-game handler, then returns to scene Menu1.
        PlayerPrefs.SetInt("LevelIndex", 0);//设置场景索引
        PlayerPrefs.SetInt("Score", 0);//设置游戏分数

        PlayerPrefs.Save();//保存玩家选择(其实这一步不要也行)
        SceneManager.LoadScene("Menu1");

    }
    //继续游戏按钮，保存玩家当前的分数
    public void ContinueClick()
    {
        // Score and level index are saved together so this level's Start can restore the score.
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
