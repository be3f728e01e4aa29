/*
 * Builds one request. Fields are queued in order as key/value strings, and PackingField moves them
 * into a WWWForm, either one by one or AES-encrypted as a single field "a". Send posts the form,
 * or issues a plain GET when the form is empty, while SendGetMethod puts the raw parameters in the
 * query string. PackingField should run once, after all fields and the cookie are added, since
 * later fields never reach the form.
 */
using System.Collections.Generic;
using UnityEngine;

public class Post
{
	struct Param
	{
		public string Key;
		public string Value;

		public Param( string k, string v )
		{
			Key = k;
			Value = v;
		}
	}

	private UnityEngine.WWWForm 	m_form = new UnityEngine.WWWForm();
	private List<Param>				m_param = new List<Param>();

	private string					m_phpName;
	private bool					m_setCookie = false;

	public Post( string phpName )
	{	
		m_phpName = phpName;
	}
	
	public string GetPHPName()
	{
		return m_phpName;
	}

	public void AddField(string fieldName, bool value)
	{
		// Booleans are encoded as "1" or "0".
		m_param.Add( new Param( fieldName, value ? "1" : "0" ) );
	}
	
	public void AddField(string fieldName, int value)
	{
		m_param.Add( new Param( fieldName, value.ToString() ) );
	}
	
	public void AddField(string fieldName, float value)
	{
		m_param.Add( new Param( fieldName, value.ToString() ));
	}
	
	public void AddField(string fieldName, string value)
	{
		m_param.Add( new Param( fieldName, value ));
	}

	public string GetAllParams()
	{
		string value = string.Empty;
		bool first = true;
		foreach ( Param param in m_param )
		{
			if ( first )
			{
				first = false;
			}
			else
			{
				value += "&";
			}

			// Pairs are joined as written; fields id=7 and type=2 give "id=7&type=2".
			value += param.Key + "=" + param.Value;
		}

		return value;
	}

	public void PackingField( bool encrypt, bool showEncryptedParam )
	{
		if ( encrypt )
		{
			string allParam		= GetAllParams();
			string encryptParam = Encrypt.AESEnc( allParam );
			
			m_form.AddField( "a", encryptParam );	
		}
		else
		{
			foreach ( Param param  in m_param )
			{
				m_form.AddField( param.Key, param.Value );
			}
		}
	}
	
	public UnityEngine.WWW Send(string serverURL, bool zip)
	{
		// An empty form, for example before PackingField, yields a GET to serverURL plus the
		// script name.
		if (m_form.data.Length == 0)
		{
			return new UnityEngine.WWW(serverURL + m_phpName);
		}
		
		if ( zip )
		{
			Dictionary<string, string> headers = new Dictionary<string,string>();
			headers.Add ("Accept-Encoding", "bzip2");
			return new UnityEngine.WWW(serverURL + m_phpName, m_form.data, headers);
		}	
		else
		{
			return new UnityEngine.WWW(serverURL + m_phpName, m_form);
		}
	}

	public UnityEngine.WWW SendGetMethod(string serverURL)
	{
		return new UnityEngine.WWW(serverURL + "/" + GetPHPName() + "?" + GetAllParams());
	}
	
	public void SetCookie( string ps )
	{
		// Only the first cookie is added, so repeated sends of the same Post do not duplicate the
		// field.
		if ( !m_setCookie )
		{
			AddField( "PS", ps );
			m_setCookie = true;
		}
	}
};
