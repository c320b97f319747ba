namespace Torvibex
{
    // 游戏状态变化事件
    public class GameStateChangedEvent
    {
        public string Flag;         //标记
        public string Key;          //状态键
        public bool BoolValue;      //布尔值
        public bool BoolValue_Prev; //上一个布尔值
        public int IntValue;        //整数值
        public int IntValue_Prev;   //上一个整数值
        public string StringValue; //字符串值
        public string StringValue_Prev; //上一个字符串值
        public float FloatValue;  //浮点数值
        public float FloatValue_Prev; //上一个浮点数值
    }
}
