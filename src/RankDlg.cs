/*
 * Shows the local leaderboard in a fixed set of row widgets. On the first Show, each item in the
 * container is wrapped in a RankItem, and every Show then fills those rows in order from
 * LocalDB.rankList. RankItem holds a row's three labels and skips writes whose value already
 * matches the label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankDlg : BaseUI
{
    private readonly List<RankItem> items = new List<RankItem>();
    public override void Show()
    {
        var trans = this.transform;
        IceItemContainer container;
        IceMoveItem item;
        // Rows are gathered only once, since items persists for the dialog's lifetime.
        if (items.Count <= 0)
        {
            container = trans.FindChild("DragPanel/ItemLayer").GetComponent<IceItemContainer>();
            container.Reposition();
            for (item = container.MoveItem.First; item != null; item = item.Next)
            {
                items.Add(new RankItem(item.Trans));
            }
        }

        base.Show();

        var list = LocalDB.rankList;

        int index = 0;
        // Example: with 12 rows and 3 entries, rows 0 to 2 show ranks 1 to 3 and the other 9 rows
        // are deactivated; entries past the row count are never shown.
        foreach (var rankItem in items)
        {
            if (index < list.Count)
            {
                rankItem.idx = index + 1;
                rankItem.name = list[index].name;
                rankItem.score = list[index].score;
                rankItem.active = true;
            }else
            {
                rankItem.active = false;
            }
            index ++;
        }
    }

    private void OnClick()
    {
        var sender = IceEngine.Patterns.Facade.Instance;
        sender.SendNotification((int)Notifications.PLAY_SOUND, Global.AU_MAIN.click);
        GameObject obj = UICamera.lastHit.collider.gameObject;
        // A click on anything other than backBtn only plays the click sound.
        if (obj.name.Equals("backBtn"))
        {
            sender.SendNotification((int)Notifications.SHOW_MAIN);
            this.Hide();
            return;
        }
    }

    protected override void _OnBackCommand()
    {
        base._OnBackCommand ();
        IceEngine.Patterns.Facade.Instance.SendNotification ((int)Notifications.SHOW_MAIN);
    }
}

class RankItem
{
    public RankItem(Transform item)
    {
        this.m_trans = item;
        this._idx = item.FindChild("idx").GetComponent<UILabel>();
        this._score = item.FindChild("score").GetComponent<UILabel>();
        this._nameField = item.FindChild("namefield").GetComponent<UILabel>();

        _idx.text = string.Empty;
        _score.text = string.Empty;
        _nameField.text = string.Empty;
    }

    public void Show()
    {
    }
    public bool active
    {
        get { return this.m_trans.gameObject.active; }
        set { this.m_trans.gameObject.SetActiveRecursively(value); }
    }
    public int idx
    {
        // An empty label reads as 0. Text that is not a number makes int.Parse throw.
        get { return int.Parse(String.Equals(_idx.text, string.Empty) ? "0" : _idx.text);  }
        set
        {
            // Because the comparison goes through the getter, setting 0 on an empty label leaves
            // the label empty.
            if(this.idx == value) return;
            _idx.text = value.ToString();
        }
    }
    public int score
    {
        get { return int.Parse(String.Equals(_score.text, string.Empty) ? "0" : _score.text); }
        set
        {
            if (this.score == value) return;
            _score.text = value.ToString();
        }
    }
    public string name
    {
        get { return _nameField.text; }
        set
        {
            if (_nameField.text == value) return;
            _nameField.text = value;
        }
    }

    private UnityEngine.Transform m_trans = null;
    private UILabel _idx = null;
    private UILabel _nameField = null;
    private UILabel _score = null;

}
