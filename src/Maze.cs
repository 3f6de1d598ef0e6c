using UnityEngine;
using UnityEngine.UI;

public class Maze : MonoBehaviour
{
    public RefereceneSystem rs;
    System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
    string string_score;
    //UI的变量
    public Text _text;

    // Start is called before the first frame update
    void Start()
    {
        nfi.NumberDecimalDigits = 1;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if(this.gameObject.CompareTag("PST"))
        {
            string_score = (rs.MaxEnvironmentSteps - rs.m_ResetTimer).ToString();
            _text.text = "RemainTime : "+string_score;
        }
        else
        {
            return;
        }
    }
}
