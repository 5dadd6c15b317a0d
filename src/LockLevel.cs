/*
 * Locks and unlocks level-select buttons from the saved unlockedLevel preference when the scene
 * starts. Every child of the panel is taken as a button. The first button stays usable and the
 * rest are locked. Buttons 1 through unlockedLevel are then opened again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockLevel : MonoBehaviour
{
    public GameObject levelSelectPanel;//存放关卡按钮的父对象的引用
    private Button[] levelSelectButtons;//关卡选择按钮数组
    private int unlockedLevel;//解锁的关卡
    // Use this for initialization
    private void Start()
    {
        print("加载关卡界面...");
        // A missing key reads as 0, which leaves only the first button usable.
        unlockedLevel = PlayerPrefs.GetInt("unlockedLevel");//获取已经解锁的关卡
        print("关卡：" + unlockedLevel);

        //注意：默认的情况下我们是无法获取到ui的，只有把他们保存到数组中我们才可以获取到

        levelSelectButtons = new Button[levelSelectPanel.transform.childCount];//获取按钮数量
        //保存每个按钮的引用       保存到数组中
        for (int i = 0; i < levelSelectPanel.transform.childCount; i++)
        {
            levelSelectButtons[i] = levelSelectPanel.transform.GetChild(i).GetComponent<Button>();
        }
        //将第一关设置为始终解锁
        levelSelectButtons[0].interactable = true;
        //然后在把所有的关卡锁上
        for (int i = 1; i < levelSelectButtons.Length; i++)
        {
            levelSelectButtons[i].interactable = false;
        }
        //然后判断已经解锁关卡内容是多少，有多少解锁多少(注意是从1关开始)
        if (unlockedLevel != 0)
        {
            // The bound includes unlockedLevel itself: a saved value of 2 re-enables buttons 1 and
            // 2, on top of button 0 from above.
            for (int i = 1; i < unlockedLevel + 1; i++)
            {
                levelSelectButtons[i].interactable = true;
            }
        }
    }
    // Update is called once per frame
    private void Update()
    {

    }
 }
