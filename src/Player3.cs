/*
 * Runs one level of a jump game. Holding the mouse button charges a jump, and releasing it sends
 * the player toward a randomly placed next stage. Each collision decides the outcome: a landing
 * near the centre of a new stage scores, spawns the next stage and moves the camera, while any
 * other contact ends the game. Score and level index are kept in PlayerPrefs: Start restores them,
 * game over and a new game clear them, and ContinueClick saves them. Input stays off until the
 * first landing, because only a landing sets EnableInput to true.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player3 : MonoBehaviour
{
    public Button contiButton;
    public Button newButton;
    public Button returnButton;
    public Image image1;
    public Text showSave;
    public Button SaveBack;
    /// <summary>
    /// Read from PlayerPrefs in Start; Clearance only ever raises it.
    /// </summary>
    public int unlockedLevel;

    /// <summary>
    /// Start compares this with the saved "LevelIndex" to decide whether to restore Score, and
    /// ContinueClick writes it as that index.
    /// </summary>
    public int currentLevelIndex = 2;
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
    /// Holds the Time.time of the press; the charge is release time minus this, capped at 1 second.
    /// </summary>
    private float StartAddForceTime;
    private float Force = 4f;

    private GameObject CurrentStage;

    /// <summary>
    /// Taken once in Start, so MoveCamera keeps the same offset to the player after every landing.
    /// </summary>
    private Vector3 CameraRelativePosition;
    private float MaxDistance = 2f;
    /// <summary>
    /// Only the +X and +Z directions are used, so each new stage lies further along one of these
    /// axes.
    /// </summary>
    private Vector3[] Directions = new Vector3[]
    {
        new Vector3(1f, 0f, 0f),
        new Vector3(0f, 0f, 1f)
    };
    public int Score;
    /// <summary>
    /// Doubles on each landing in a row near the centre and drops back to 1 otherwise, e.g. centre,
    /// centre, edge adds 2, 4, then 1.
    /// </summary>
    private int LastReward = 1;
    private bool EnableInput;
    /// <summary>
    /// Both values are taken from the first Stage and used after every release to tween whichever
    /// stage is current back to them.
    /// </summary>
    private Vector3 StageInitPos;
    private Vector3 StageInitScale;
    private Transform NextStage;

    private void Start()
    {
        this.CurrentStage = this.Stage;
        // Taken before anything moves, so the offset matches the scene as it was set up.
        this.CameraRelativePosition = Camera.main.transform.position - base.transform.position;
        this.StageInitPos = this.Stage.transform.localPosition;
        this.StageInitScale = this.Stage.transform.localScale;
	this.RestartButton.onClick.AddListener(() => {
    		SceneManager.LoadScene("Level3");
	});
		
        this.Rig.centerOfMass = Vector3.zero;
        this.SpawnStage();
        this.PlayAudio(this.StartAudio);


        unlockedLevel = PlayerPrefs.GetInt("unlockedLevel");

        // Writes a 0 on the first run so the GetInt below reads a stored value.
        if (!PlayerPrefs.HasKey("LevelIndex"))
        {
            PlayerPrefs.SetInt("LevelIndex", 0);
            PlayerPrefs.Save();
        }

        int levelIndex = PlayerPrefs.GetInt("LevelIndex");

        print("issave:" + levelIndex);
        // Score is restored only when the saved level index is this level's own.
        if (levelIndex == currentLevelIndex)
        {
            Score = PlayerPrefs.GetInt("Score");
            ScoreText.text = "得分：" + Score + "/100";

            print("Score：" + Score);
        }
    }

    private void SpawnStage()
    {
        // Picks a random template, places it 1.2 to 2 units away and gives it a random footprint
        // of 0.2 to 0.6 with a fixed height of 0.5.
        GameObject obj = this.BoxTemplates[UnityEngine.Random.Range(0, this.BoxTemplates.Length)];
        this.NextStage = Instantiate(obj).transform;
        this.NextStage.position = this.CurrentStage.transform.position + this.Directions[UnityEngine.Random.Range(0, this.Directions.Length)] * UnityEngine.Random.Range(1.2f, this.MaxDistance);
        float size = UnityEngine.Random.Range(0.2f, 0.6f);
        this.NextStage.transform.localScale = new Vector3(size, 0.5f, size);
        this.NextStage.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
    }

    private void Update()
    {
        // OnCollisionEnter puts the body to sleep, so waking it every frame lets physics resume on
        // the next jump.
        this.Rig.WakeUp();
        if (this.EnableInput)
        {
            if (Input.GetMouseButtonDown(0))
            {
                this.StartAddForceTime = Time.time;
                this.Particle.SetActive(true);
                this.PlayAudio(this.AddForceAudio);
            }
            // Squashing stops once the stage is 0.4 high; a spawned stage 0.5 high reaches that
            // after about (0.5-0.4)/0.15 ≈ 0.67 s of holding.
            if (Input.GetMouseButton(0) && this.CurrentStage.transform.localScale.y > 0.4f)
            {
                this.Body.transform.localScale += new Vector3(1.5f, -1f, 1.5f) * 0.05f * Time.deltaTime;
                this.Head.transform.localPosition += new Vector3(0f, -1f, 0f) * 0.1f * Time.deltaTime;
                this.CurrentStage.transform.localScale += new Vector3(0f, -1f, 0f) * 0.15f * Time.deltaTime;
                this.CurrentStage.transform.localPosition += new Vector3(0f, -1f, 0f) * 0.15f * Time.deltaTime;
            }
            if (Input.GetMouseButtonUp(0))
            {
                this.EnableInput = false;
                this.audioSource.Stop();
                // The charge is capped at 1 second, so the horizontal impulse is at most 1 × Force
                // = 4.
                float elapse = Time.time - this.StartAddForceTime;
                if (elapse > 1f)
                {
                    elapse = 1f;
                }
                this.Particle.SetActive(false);
                this.OnJump(elapse);
                this.Body.transform.DOScale(0.1f, 0.2f);
                this.Head.transform.DOLocalMoveY(0.29f, 0.2f);
                this.CurrentStage.transform.DOLocalMoveY(this.StageInitPos.y, 0.4f);
                this.CurrentStage.transform.DOScaleY(this.StageInitScale.y, 0.4f);
            }
        }
    }

    private void OnJump(float elapse)
    {
        // The vector is normalised before y is zeroed, so a height difference makes the horizontal
        // part slightly shorter than 1.
        Vector3 d = (this.NextStage.position - base.transform.position).normalized;
        d.y = 0f;
        // The upward impulse is always 5; a 0.5 s charge gives a horizontal impulse of 0.5 × 4 =
        // 2.
        this.Rig.AddForce(new Vector3(0f, 5f, 0f) + d * elapse * this.Force, ForceMode.Impulse);
        // The next stage lies along +X or +Z, so the larger of x and z picks the roll axis.
        if (d.x > d.z)
        {
            base.transform.DOLocalRotate(Vector3.back * 360f, 0.6f, RotateMode.LocalAxisAdd);
            return;
        }
        base.transform.DOLocalRotate(Vector3.left * 360f, 0.6f, RotateMode.LocalAxisAdd);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Returning early once the game-over panel is shown stops later contacts from scoring or
        // ending the game again.
        this.Rig.Sleep();
        if (this.GameOver.activeInHierarchy)
        {
            return;
        }
        if (!collision.transform.CompareTag("Stage"))
        {
            this.PlayerDie();
            return;
        }
        // The direct child named RolesPos is moved to the player, and its local position then
        // gives the landing point in that stage's own units. Inside ±0.5 on both x and z counts as
        // a landing, so the limit grows with the stage's scale.
        Transform RolesPos = collision.transform.Find("RolesPos");
        RolesPos.position = base.transform.position;
        if (RolesPos.localPosition.x < 0.5f && RolesPos.localPosition.x > -0.5f)
        {
            if (RolesPos.localPosition.z < 0.5f && RolesPos.localPosition.z > -0.5f)
            {
                // Landing again on the same stage re-enables input but gives no score and spawns
                // no stage.
                if (this.CurrentStage != collision.gameObject)
                {
                    this.CurrentStage = collision.gameObject;
                    this.AddScore();
                    this.SpawnStage();
                    this.MoveCamera();
                    this.EnableInput = true;
                    // Runs after EnableInput is set, so reaching the target can turn input off
                    // again.
                    Clearance();
                    this.PlayAudio(this.SuccessAudio);
                    return;
                }
                this.EnableInput = true;
                return;
            }
            else
            {
                this.PlayerDie();
            }
            return;
        }
        this.PlayerDie();
    }

    private void PlayerDie()
    {
        this.EnableInput = false;
        this.OnGameOver();
        this.PlayAudio(this.FallAudio);
    }

    private void AddScore()
    {
        Vector3 pos = base.transform.position;
        // Setting y to the stage's height makes the centre test use horizontal distance only; less
        // than 0.1 counts as the centre.
        pos.y = this.CurrentStage.transform.position.y;
        if (Vector3.Distance(pos, this.CurrentStage.transform.position) < 0.1f)
        {
            this.LastReward *= 2;
            print("跳到中心，分数翻倍");
        }
        else
        {
            this.LastReward = 1;
        }
        this.Score += this.LastReward;
        this.ScoreText.text = "得分：" + this.Score + "/100";
    }

    private void MoveCamera()
    {
        Camera.main.transform.DOMove(base.transform.position + this.CameraRelativePosition, 1f);
    }

    public void OnGameOver()
    {
        this.FinalScore.text = "最终得分：" + this.Score;
        this.RestartButton.gameObject.SetActive(true);
        this.Back.gameObject.SetActive(true);
        this.FinalScore.gameObject.SetActive(true);
        returnButton.gameObject.SetActive(false);
        this.GameOver.SetActive(true);

        // Game over clears the saved score and index, so the next Start does not restore them.
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetInt("LevelIndex", 0);
        PlayerPrefs.Save();
    }

    private void PlayAudio(AudioClip audioClip)
    {
        this.audioSource.clip = audioClip;
        this.audioSource.Play();
    }

    public void Clearance()
    {
        // A score of 6 or more shows the success UI and stops input.
        if (Score >= 6)
        {
            this.EnableInput = false;
            this.SuccessText.gameObject.SetActive(true);
            this.NextButton.gameObject.SetActive(true);
            this.RestartButton2.gameObject.SetActive(true);
            this.Back2.gameObject.SetActive(true);
            returnButton.gameObject.SetActive(false);

            // The unlock is only raised, so replaying an earlier level never lowers it.
            if (currentLevelIndex > unlockedLevel)
            {
                unlockedLevel = currentLevelIndex;
                PlayerPrefs.SetInt("unlockedLevel", unlockedLevel);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Stops input, particles and sound, and shows the save choice.
    /// </summary>
    public void ReturnClick()
    {
        EnableInput = false;
        Particle.SetActive(false);
        audioSource.Stop();
        image1.gameObject.SetActive(true);
        contiButton.gameObject.SetActive(true);
        newButton.gameObject.SetActive(true);
    }

    public void NewButtonClick()
    {
        // Clears the saved progress before returning to the menu.
        PlayerPrefs.SetInt("LevelIndex", 0);
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.Save();
        SceneManager.LoadScene("Menu1");
    }

    public void ContinueClick()
    {

        // A later Start of this level restores this score because the saved index will equal
        // currentLevelIndex.
        PlayerPrefs.SetInt("Score", Score);
        PlayerPrefs.Save();

        PlayerPrefs.SetInt("LevelIndex", currentLevelIndex);
        PlayerPrefs.Save();



        print("保存成功！");
        contiButton.gameObject.SetActive(false);
        newButton.gameObject.SetActive(false);
        showSave.gameObject.SetActive(true);
        SaveBack.gameObject.SetActive(true);
        print("保存成绩：" + Score + ";保存游戏的场景：" + currentLevelIndex);
    }
}
