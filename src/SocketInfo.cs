/*
 * Carries a command and its parameters, URL-unescaping each parameter in place, so the caller's
 * array changes too; a null array throws. portName and data start as null and 0 and are set
 * separately.
 */
using UnityEngine;

public class SocketInfo
{
	private string _cmd;
	private string[] _param;

	private string _portName;
	private int _data;

	public SocketInfo( string cmd, string[] param)
	{
		_cmd = cmd;
		_param = param;

		for(int i=_param.Length,j=0;j<i;j++) {
			_param[j] = WWW.UnEscapeURL(_param[j]);
		}
	}

	public string cmd {
		get{ return _cmd; }
		set{ _cmd=value; }
	}

	public string[] param {
		get{ return _param; }
		set{ _param = value; }
	}

	public string portName {
		get{ return _portName; }
		set{ _portName = value; }
	}

	public int data {
		get{ return _data; }
		set{ _data = value; }
	}
}
