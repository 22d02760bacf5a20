using UnityEngine;
using System;

public class Review : MonoBehaviour
{
    //리뷰 보상
    public int Rewards;
    public static Review Instance = null;
    //각 마켓별 리뷰 URL
    public string ReviewURL_Android;
    public string ReviewURL_IOS;
    public string ReviewURL_Steam;
    //리뷰 앱 호출
    public GameObject Review_Window;
    //보상 창 활성화
    public GameObject Reward_Window;
    //보상 보여줄 UI
    public UILabel Reward_Count;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
    }

    //리뷰 체크 
    //마지막으로 확인한 날짜와 오늘 날짜가 다를 때만 리뷰 창 호출
    public void Check_Review()
    {
        //아직 최초 실행 할일이 없을 경우.
        if (ES2.Exists("didReviewTimeDay") == false)
        {
            // First run only stores today's date and shows no prompt, so the earliest
            // prompt comes on a later day.
            string day = System.DateTime.Now.ToString("yyyy-MM-dd");
            ES2.Save(day, "didReviewTimeDay");
        }
        else if (System.DateTime.Now.ToString("yyyy-MM-dd") != ES2.Load<string>("didReviewTimeDay"))
        {
            // The whole date is compared, so any later day shows the prompt.
            string day = System.DateTime.Now.ToString("yyyy-MM-dd");
            ES2.Save(day, "didReviewTimeDay");
            Review_Window.SetActive(true);
            ModuleMaster.Instance.BackGroundButton.SetActive(true);
        }
    }

    //리뷰 창호출해서 리뷰를 하러 가야 함.
    public void Go_Review()
    {
        // Each market opens its own review page; a desktop build goes to Steam.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(ReviewURL_IOS);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(ReviewURL_Android);
        }
        else
        {
            Application.OpenURL(ReviewURL_Steam);
        }
        ModuleMaster.Instance.Close_Window();
        Reward_Window.SetActive(true);
    }
    //창 닫으면서 보상 획득
    public void Get_Reward()
    {
        // The flag is saved before the coins are added.
        ES2.Save(true, "GoReview");
        int coin = ES2.Load<int>( ModuleMaster.Instance.Coin);
       
        coin += Rewards;

        ES2.Save(coin, ModuleMaster.Instance.Coin);
        ModuleMaster.Instance.Close_Window();
    }
}
