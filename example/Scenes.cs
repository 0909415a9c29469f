// 宿主的部分: Unity 会按场景文件搭建的物体, 这里按 Application.LoadLevel 的场景名搭建。
// 只搭建脚本自己找不到的: 哪个脚本挂在哪个物体上, 指向别处的检视面板引用, 检视面板里的数组。
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Build serves as Host.SceneBuilder, which Commands.Start sets, and picks a builder by level
    /// name; unknown names build nothing. Each builder creates an inactive root with Root and
    /// fetches or creates descendants with Child, choosing which of them start hidden. It adds
    /// scripts and fills their inspector fields, then activates the root last. Child relies on
    /// Transform.Find creating missing objects, so a path brings its objects into being, and
    /// calling Child twice on one path returns the same object.
    /// </summary>
    public static class Scenes
    {
        public static void Build(string level)
        {
            switch (level)
            {
                case "Login":
                    Login();
                    break;
                case "Guide":
                    Guide();
                    break;
                case "Menu":
                    Menu();
                    break;
            }
        }

        // 先建成不激活的树, 填好引用, 再激活 (Awake/OnEnable 在这时调用)
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Never null, because Find creates whatever is missing. Example: Child(mgr, "Enter",
        /// false) yields LoginMgr/Enter, hidden.
        /// </summary>
        static GameObject Child(GameObject parent, string path, bool active = true)
        {
            GameObject go = parent.transform.Find(path).gameObject;
            go.SetActive(active);
            return go;
        }

        // 输入框的 Label 是它的第二个子物体 (Keyboard.cs)
        static void InputField(GameObject parent, string name)
        {
            // Find appends new children, so creating Background before Label is what puts Label at
            // child index 1.
            Child(parent, name + "/Background");
            Child(parent, name + "/Label");
        }

        static void Keyboard(GameObject parent)
        {
            Child(parent, "Keyboard", false).AddComponent<Keyboard>();
        }

        static void Bound(GameObject parent)
        {
            GameObject bound = Child(parent, "Bound", false);
            InputField(bound, "CellphoneInput");
            bound.AddComponent<Bound>();
        }

        static void Verify(GameObject parent)
        {
            GameObject verify = Child(parent, "Verify", false);
            InputField(verify, "CellphoneInput");
            InputField(verify, "PasswordInput");
            InputField(verify, "ArePasswordInput");
            verify.AddComponent<Verify>();
        }

        static void Login()
        {
            GameObject mgr = Root("LoginMgr");
            Child(mgr, "EnterSelect").AddComponent<EnterSelect>();
            GameObject enter = Child(mgr, "Enter", false);
            InputField(enter, "CellphoneInput");
            InputField(enter, "Password");
            enter.AddComponent<EnterUser>();
            Bound(mgr);
            Verify(mgr);
            Keyboard(mgr);
            Child(mgr, "Message", false);
            // Loading goes on whatever object LoginMgr's loading field holds once that component
            // has been added; this code does not set that field.
            mgr.AddComponent<LoginMgr>().loading.AddComponent<Loading>();
            mgr.SetActive(true);

            GameObject music = Root("Music");
            music.AddComponent<Music>();
            music.SetActive(true);
            // These are created only when no instance exists, so loading Login again keeps the
            // existing connection objects; they are separate roots, built without Root.
            if (HttpConnect.GetInstance == null)
            {
                new GameObject("HttpConnect").AddComponent<HttpConnect>();
            }
            if (PhotonConnect.GetInstance == null)
            {
                new GameObject("PhotonConnect").AddComponent<PhotonConnect>();
            }
        }

        /// <summary>
        /// The builder below uses indices into this array: steps[7] is 8_Subject, steps[8] is
        /// 9_EggFrame, steps[9] is 10_EggFrame2 and steps[10] is 11_Win. Inserting a name shifts
        /// which step gets those buttons.
        /// </summary>
        static readonly string[] guideSteps = { "1_Login", "2_Challenge", "3_SelectLevel", "4_Prop", "5_FindPlayer", "6_Timer", "7_TotalScore", "8_Subject", "9_EggFrame", "10_EggFrame2", "11_Win", "12_Skill", "13_Store", "14_Acquiremoney", "15_Message", "16_Ranking", "17_Playground", "18_Exit" };

        static void Guide()
        {
            GameObject root = Root("Guide");
            GameObject[] steps = new GameObject[guideSteps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i] = Child(root, guideSteps[i], false);
            }
            //答题与道具步骤的按钮要等按下对应的键才出现
            Child(steps[7], "Button", false);
            Child(steps[8], "Button", false);
            Child(steps[8], "Button2", false);
            Child(steps[9], "Button", false);
            Child(steps[9], "Button2", false);
            Child(steps[10], "OverAndWin/Button", false);
            // Guide receives the steps in this array's order.
            root.AddComponent<Guide>().guideUI = steps;
            root.SetActive(true);
        }

        static void Menu()
        {
            GameObject uiRoot = Root("UI Root");
            Child(uiRoot, "Message", false).AddComponent<MenuMessage>();
            Child(uiRoot, "Promotion", false).AddComponent<PromotionInputCtl>();
            GameObject menu = Child(uiRoot, "Menu");

            GameObject option = Child(menu, "SelectOption");
            Child(option, "Acquiremoney").AddComponent<AcquireGold>();
            Child(option, "Skill").AddComponent<AcquireSkill>();
            option.AddComponent<SelectOption>();

            // 关主出场的面板在屏幕下方, 关主像在左边 (Level 收起面板时放回这里)
            GameObject level = Child(menu, "SelectLevel", false);
            level.transform.Find("BossAction").localPosition = new Vector3(0, -900, 0);
            level.transform.Find("School_Info/boss_Sprite").localPosition = new Vector3(-600, -135, 0);
            // The same InfoBar object gets the InfoBar script further down, because Child on an
            // existing path returns that object rather than a new one.
            level.AddComponent<Level>().infoBar = Child(menu, "InfoBar");

            Skill skill = Child(menu, "SkillUI", false).AddComponent<Skill>();
            for (int i = 0; i < 6; i++)
            {
                // i = 0 puts Scroll View/Skill_1 in slot 0, and so on up to Skill_6 in slot 5.
                skill.skillItem[i] = Child(skill.gameObject, "Scroll View/Skill_" + (i + 1));
            }

            // 四种经验卡排成一行 (选中框按卡的位置放, 再按一次同一张取消选择)
            GameObject prop = Child(menu, "Prop", false);
            string[] cards = { "Item1_2", "Item1_5", "Item2", "Item3" };
            for (int i = 0; i < cards.Length; i++)
            {
                // This gives x = -300, -100, 100 and 300 for the four cards.
                Child(prop, cards[i]).transform.localPosition = new Vector3(-300 + 200 * i, 0, 0);
            }
            prop.AddComponent<PropItemSelect>();

            GameObject info = Child(menu, "PlayerInfo", false);
            Bound(info);
            Verify(info);
            Keyboard(info);
            // 选头像的面板: 头像按钮 Head1..Head20, 图片名是头像号
            GameObject heads = Child(info, "SelectHead", false);
            for (int i = 1; i <= 20; i++)
            {
                Child(heads, "Scroll View/Head" + i).GetComponent<UISprite>().spriteName = i.ToString();
            }
            info.AddComponent<PlayerInfo>();

            GameObject shop = Child(menu, "Shopping", false);
            // One diamond label is shared by the three market scripts, and the gold script also
            // gets the gold label.
            UILabel diamonds = Child(shop, "Player/DiamondLabel").GetComponent<UILabel>();
            UILabel gold = Child(shop, "Player/GoldLabel").GetComponent<UILabel>();
            Child(shop, "Market/Diamond").AddComponent<ShoppingDiamond>().diamondNum = diamonds;
            ShoppingGold shopGold = Child(shop, "Market/Gold").AddComponent<ShoppingGold>();
            shopGold.diamondNum = diamonds;
            shopGold.goldNum = gold;
            Child(shop, "Market/Prop").AddComponent<ShoppingProp>().diamondNum = diamonds;
            shop.AddComponent<Shopping>();

            Battle(Child(menu, "PlayerBattle", false));
            Child(menu, "FindPlayer", false);
            Child(menu, "Billboard", false);
            Child(menu, "WaitServer/Sprite").AddComponent<Loading>();
            Child(menu, "InfoBar").AddComponent<InfoBar>();
            menu.AddComponent<Menu>();
            uiRoot.AddComponent<ShopEvent>();
            uiRoot.SetActive(true);

            GameObject music = Root("Music");
            music.AddComponent<Music>();
            music.SetActive(true);
            GameObject gaming = Root("GamingMusic");
            gaming.AddComponent<GamingMusic>();
            gaming.SetActive(true);
        }

        static void Battle(GameObject battle)
        {
            battle.AddComponent<BattleProp>();
            battle.AddComponent<BattelIndex>();
            Child(battle, "PlayerInfoOne").AddComponent<BattleHeadInfo>();
            Child(battle, "PlayerInfoTwo").AddComponent<BattleHeadInfo>();
            // 答案和道具都可被选中, 焦点同步改它们的第二个 UIButton
            foreach (string selectable in new[] { "TitleOne", "TitleTwo", "TitleThree", "LeftSkill", "RightSkill" })
            {
                GameObject button = Child(battle, "BG/" + selectable);
                button.AddComponent<ButtonType>();
                button.AddComponent<UIButton>();
                button.AddComponent<UIButton>();
            }
            GameObject over = Child(battle, "OverAndWin", false);
            // opponent stays hidden even though its Cancel child is activated next, since Child
            // sets the active flag only on the last segment of the path.
            Child(over, "opponent", false);
            GameObject cancel = Child(over, "opponent/Cancel");
            cancel.AddComponent<UIButton>();
            cancel.AddComponent<UIButton>();
            cancel.AddComponent<UIButton>();
            GameObject achievement = Child(over, "Achievement", false);
            Child(achievement, "AwardLabel1");
            Child(achievement, "goldParticle", false).AddComponent<ParticleEnd>();
            Child(achievement, "diamondParticle", false).AddComponent<ParticleEnd>();
            achievement.AddComponent<Achievement>();
            // OverAndWin gets the same Achievement object built just above.
            over.AddComponent<OverAndWin>().achievement = achievement;
            Child(battle, "Opponent", false).AddComponent<Opponent>();
            Child(battle, "QuitRoom", false).AddComponent<QuitRoom>();
            battle.AddComponent<BattleInfo>();
        }
    }

    /// <summary>
    /// 成就的金币/钻石粒子动画: 场景里它放完时 (奖励在"继续"后 4 秒记上) 由动画事件调用成就的 DestroyAch,
    /// 成就消失, 队列里的下一个成就随之出现
    /// </summary>
    public class ParticleEnd : MonoBehaviour
    {
        void OnEnable()
        {
            // Each activation schedules its own End, five seconds of game time later, through
            // Invoke.
            Invoke("End", 5f);
        }

        void End()
        {
            // SendMessageUpwards reaches this object and its ancestors, including the Achievement
            // object it sits under.
            SendMessageUpwards("DestroyAch");
        }
    }
}
