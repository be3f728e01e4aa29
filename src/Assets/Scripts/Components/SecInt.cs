/*
 * Keeps an int, float or bool in memory only in a scrambled form: the stored value is the value
 * times kSecMultiply minus kSecAdd. Each instance draws both numbers in its constructor, from 50
 * to 99 and from 1 to 99. Data undoes the scrambling on every read. Example: multiplier 60, add 7
 * and value 5 store 293, which reads back as (293 + 7) / 60 = 5.
 */
using UnityEngine;

public class SecInt 
{
    private int m_secValue;
    public int kSecMultiply = 1;
	public int kSecAdd;

    public SecInt()
    {
        SetMagicNumber();
        Data = 0;
    }
    public SecInt(int value)
    {
        SetMagicNumber();
        Data = value;
    }

    private void SetMagicNumber()
    {
        kSecMultiply = UnityEngine.Random.Range(50, 100);
        kSecAdd = UnityEngine.Random.Range(1, 100);
    }

    /// <summary>
    /// The round trip holds while value * kSecMultiply fits in an int. kSecMultiply and kSecAdd are
    /// public, so changing them after a set changes what Data returns.
    /// </summary>
    public int Data
    {
        get
        {
            return ((m_secValue + kSecAdd) / kSecMultiply);
        }
        set
        {
            m_secValue = ((value * kSecMultiply) - kSecAdd);
        }
    }
}
public class SecFloat 
{
    private float m_secValue;
    public int kSecMultiply = 1;
    public int kSecAdd;

    public SecFloat()
    {
        SetMagicNumber();
        Data = 0f;
    }
    public SecFloat(float value)
    {
        SetMagicNumber();
        Data = value;
    }

    private void SetMagicNumber()
    {
        kSecMultiply = UnityEngine.Random.Range(50, 100);
        kSecAdd = UnityEngine.Random.Range(1, 100);
    
    }

    public float Data
    {
        get
        {
            return ((m_secValue + kSecAdd) / kSecMultiply);
        }
        set
        {
            m_secValue = ((value * kSecMultiply) - kSecAdd);
        }
    }
}

public class SecBool
{
    private int m_secValue;
    public int kSecMultiply = 1;
    public int kSecAdd;

    public SecBool()
    {
        SetMagicNumber();
        Data = false;
    }
    public SecBool(bool value)
    {
        SetMagicNumber();
        Data = value;
    }

    private void SetMagicNumber()
    {
        kSecMultiply = UnityEngine.Random.Range(50, 100);
        kSecAdd = UnityEngine.Random.Range(1, 100);
    }

    public bool Data
    {
        get
        {
            // Stores 1 or 0, encoded the same way; any decoded value other than 1 reads as false.
            return ((m_secValue + kSecAdd) / kSecMultiply) == 1.0f ? true : false;
        }
        set
        {
            int temp = value == true ? 1 : 0;
            m_secValue = ((temp * kSecMultiply) - kSecAdd);
        }
    }
}
