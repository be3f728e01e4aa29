/*
 * Mission progress records. Their id, index and param, plus the completion flag in
 * MissionUserData, are kept inside SecInt and SecBool wrappers and are read and written through
 * each wrapper's Data property. Set assigns all four values, and the constructor uses it.
 */
using System;

public class MissionDataBase {
    private SecInt m_id = new SecInt();
    private SecInt m_index = new SecInt();
    private SecInt m_param = new SecInt();
    
    public int Id { get { return m_id.Data; } set { m_id.Data = value; } }
    public int Index { get { return m_index.Data; } set { m_index.Data = value; } }
    public int Param { get { return m_param.Data; } set { m_param.Data = value; } }
}

public class MissionUserData : MissionDataBase {
    private SecBool m_complete = new SecBool();

    public bool Complete { get { return m_complete.Data; } set { m_complete.Data = value; } }

    public MissionUserData(int id, int index, int param, bool complete) {
        Set(id, index, param, complete);
    }

    public void Set(int id, int index, int param, bool complete) {
        Id = id;
        Index = index;
        Param = param;
        Complete = complete;
    }

    public override string ToString() {
        return string.Format("[MissionUserData:Id={0}, Index={1}, Param={2}, Complete={3}]", Id, Index, Param, Complete);
    }
}
