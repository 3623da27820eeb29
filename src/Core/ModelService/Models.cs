using System;

namespace ModelService
{
    /// <summary>
    /// Every service reports its log lines through this delegate.
    /// </summary>
    public delegate void OutLog(string Log);

    /// <summary>
    /// Raised with true when a job starts and with false when it ends.
    /// </summary>
    public delegate void DelegateRunStatusChange(bool NowRunStatus);

    /// <summary>
    /// How a job picks the next message: in turn or at random. The share page names the same two
    /// modes in Chinese.
    /// </summary>
    public enum EnumerationSelectMod
    {
        Order,
        Random,
        顺序 = Order,
        随机 = Random,
    }

    /// <summary>
    /// What the share jobs send.
    /// </summary>
    public enum ShareFunOperation
    {
        推荐收藏,
        推荐公众号,
        推荐名片,
    }

    /// <summary>
    /// A combo box entry: the text shown and the enum value it stands for.
    /// </summary>
    public class SelectedItemBindEnum<T>
    {
        public SelectedItemBindEnum(string Name, T value)
        {
            this.Name = Name;
            SelectedEnum = value;
        }

        public string Name { get; set; }

        public T SelectedEnum { get; set; }
    }

    /// <summary>
    /// A message with an identity of its own, so equal texts stay apart.
    /// </summary>
    public class GUIDstring
    {
        public GUIDstring(string String)
        {
            Guid = Guid.NewGuid();
            this.String = String;
        }

        public Guid Guid { get; set; }

        public string String { get; set; }
    }
}
