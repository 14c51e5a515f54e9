/*
 * A do-nothing analytics provider: Init and Event ignore every argument, so events sent through it
 * are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

//ANALYTICS功能的默认实现类
public class AlralioAnalyticsBase : IAlralioAnalytics
{
	public void Free() {}

	public void Init(AlralioChlCfg cfg, int index) {}

	public void Event(AlralioAnalyticsServerInterface interfaceType, int valueInt, string valueStr = "", float valueFloat = 0,
		Dictionary<string, string> paramsDict = null) {}
}
