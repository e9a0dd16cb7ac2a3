namespace TorroRo
{
    // 레벨 제한이 있는 아이템: 제한 레벨과 아이템 이름
    public class limitItem
    {
        private int limitLevel;
        private string name;

        public limitItem(int limitLevel, string name)
        {
            this.limitLevel = limitLevel;
            this.name = name;
        }

        public int LimitLevel { get { return limitLevel; } }
        public string Name { get { return name; } }
    }
}
