/*
 * Handles the menu buttons: plain scene loaders, a new-game handler that clears saved progress and
 * hides the menu widgets, and a continue handler that reads the saved LevelIndex and loads the
 * matching scene. LevelIndex and Score are the preference keys that the level scripts read in
 * Start and write on save or game over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public Button continueGame;
    public Button newGame;
    public Image image;
    public Text Tips;


    public void LoadLevel()
    {
        SceneManager.LoadScene("Level1");
    }
    public void LoadLeve2()
    {
        SceneManager.LoadScene("Level2");
    }
    public void LoadLeve3()
    {
        SceneManager.LoadScene("Level3");
    }
    public void LoadMenu()
    {
        SceneManager.LoadScene("Menu");
    }
    public void LoadMenu1()
    {
        SceneManager.LoadScene("Menu1");
    }

    public void NewGameClick()
    {
        // Zero means no saved progress. Each level restores the score only when this matches its
        // own level index.
        PlayerPrefs.SetInt("LevelIndex", 0);//设置场景索引
        PlayerPrefs.SetInt("Score", 0);//设置游戏分数

        PlayerPrefs.Save();//保存玩家选择(其实这一步不要也行)
        continueGame.gameObject.SetActive(false);
        newGame.gameObject.SetActive(false);
        image.gameObject.SetActive(false);

    }
    
    //继续游戏按钮
    public void ContinueClick()
    {
        continueGame.gameObject.SetActive(false);
        newGame.gameObject.SetActive(false);
        image.gameObject.SetActive(false);
        // GetInt returns 0 when the key is absent, and 0 matches none of the scene branches below.
        int levelIndex = PlayerPrefs.GetInt("LevelIndex");//获取关卡
        print(levelIndex);
        if (levelIndex == 1)//加载保存的不同的进度
        {
            SceneManager.LoadScene("Level1");
            // LoadScene takes effect after the current frame, so these writes still run before the
            // next scene's Start reads them.
            PlayerPrefs.SetInt("LevelIndex", 1);//游戏进度保存
            PlayerPrefs.Save();//保存成绩
        }
        if (levelIndex == 2)
        {
            // Saved index 2 loads scene Level3 and index 3 loads Level2; the index is written back
            // unchanged.
            SceneManager.LoadScene("Level3");
            PlayerPrefs.SetInt("LevelIndex", 2);//游戏进度保存
            PlayerPrefs.Save();
        }
        if (levelIndex == 3)
        {
            SceneManager.LoadScene("Level2");
            PlayerPrefs.SetInt("LevelIndex", 3);//游戏进度保存
            PlayerPrefs.Save();
        }
        else
        {
            Tips.gameObject.SetActive(true);
        }

    }
}
