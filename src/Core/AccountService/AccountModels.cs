using System;
using System.ComponentModel;

namespace Core.AccountService
{
    public delegate void DelegateItemChange();

    public class AccountGroup
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class AccountItem
    {
        public AccountItem()
        {
        }

        public AccountItem(AccountItem item)
        {
            ID = item.ID;
            UserName = item.UserName;
            Password = item.Password;
            Group = item.Group;
        }

        public Guid ID { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Guid.Empty: not in a group.
        /// </summary>
        public Guid Group { get; set; }

        public override string ToString()
        {
            return UserName;
        }
    }

    /// <summary>
    /// An account in the select window, ticked or not.
    /// </summary>
    public class AccountItem_Check : AccountItem, INotifyPropertyChanged
    {
        private bool isSelected;

        public AccountItem_Check(AccountItem item) : base(item)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
    }

    /// <summary>
    /// An account in a job's list, with where the job stands on it.
    /// </summary>
    public class AccountItem_Status : AccountItem
    {
        public AccountItem_Status(AccountItem item) : base(item)
        {
        }

        public AccountStatusEnum Status { get; set; }
    }

    /// <summary>
    /// Each job family's pair: waiting, and the run starts here.
    /// Moments: 等待 / 开始位置设定中; friends: Null / X; share: 离线 / 开工.
    /// </summary>
    public enum AccountStatusEnum
    {
        等待,
        开始位置设定中,
        Null,
        X,
        离线,
        开工,
    }
}
