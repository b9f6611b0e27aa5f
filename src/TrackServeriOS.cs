/*
 * Wraps tracking, advertising-statistics and crash-reporting calls in static methods that forward
 * their arguments unchanged to the TrackServerDllImport member of the matching name. Every wrapper
 * catches any exception, hands it to Debug.LogException and returns normally, so a failed report
 * never propagates to the caller. None of the methods checks a platform flag, keeps state or
 * returns a value. Call order, such as initialising before reporting, is left to the callers.
 */
using UnityEngine;
using System;

public class TrackServeriOS
{
    /// iOS 版中统计消息回调
    ///****************以下为广告统计接口接口******************/////////
    public static void iOSTarckADSEvent(string eventid, string mediaid, string account, int gameid)
    {
        try
        {
            TrackServerDllImport.adsEvent(eventid, mediaid, account, gameid);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// Paired with iOSTrackADSOnStop, which takes the same three arguments.
    /// </summary>
    public static void iOSTrackADSOnStart(string mediaid, string account, int gameid)
    {
        try
        {
            TrackServerDllImport.adsOnStart(mediaid, account, gameid);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackADSOnStop(string mediaid, string account, int gameid)
    {
        try
        {
            TrackServerDllImport.adsOnStop(mediaid, account, gameid);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /****************以下为异常统计接口******************/////////
    /// <summary>
    /// 初始化初始异常上报
    /// </summary>
    public static void iOSTrackActionInit(int gameid, string channelid, string trackAddress)
    {
        // Game id, channel id and track address are forwarded in that order; the caller gets no
        // result saying whether initialisation worked, since failures are only logged.
        try
        {
            TrackServerDllImport.actionInit(gameid, channelid, trackAddress);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// 启动应用
    /// </summary>
    public static void iOSTrackActionLaunch()
    {
        try
        {
            TrackServerDllImport.actionLaunch();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// 游戏引擎启动
    /// </summary>
    public static void iOSTrackEngineStart()
    {
        try
        {
            TrackServerDllImport.engineStart();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public static void iOSTrackInitChannelSDK( )
    {
        try
        {
            TrackServerDllImport.initChannelSDK();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 应用激活上报
    /// </summary>  
    public static void iOSTrackActionActivate()
    {
        try
        {
            TrackServerDllImport.actionActivate();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Reports a successful resource update with no arguments; exceptions are logged as in every
    /// wrapper here.
    /// </summary>
    public static void iOSTrackUpdateResSuccess()
    {
        try
        {
            TrackServerDllImport.updateResSuccess();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 游戏资源加载
    /// </summary>
    public static void iOSTrackActionLoadResource(bool isSuccess, int actTime)
    {
        // isSuccess and actTime are passed unchanged; actTime is not checked for being
        // non-negative.
        try
        {
            TrackServerDllImport.actionLoadResource(isSuccess, actTime);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    /// <summary>
    /// 角色创建
    /// </summary>
    public static void iOSTrackActionCreateRole(string rolename, bool isSuccess, int actTime)
    {
        // Role name, success flag and elapsed time go through in the order
        // TrackServerDllImport.actionCreateRole takes them.
        try
        {
            TrackServerDllImport.actionCreateRole(rolename, isSuccess, actTime);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    /// <summary>
    /// 进入游戏
    /// </summary>
    /// <param name="account">账号</param>
    /// <param name="rolename">角色名称</param>
    /// <param name="serverid">服务器ID</param>
    /// <param name="serverip">服务器ip</param>
    /// <param name="isSuccess">是否成功</param>
    /// <param name="actTime">操作耗时</param>
    public static void iOSTrackActionLogin(string account, string rolename, int serverid,string serverip, bool isSuccess, int actTime)
    {
        // The six arguments go through in declaration order; serverid is an int here, whereas
        // iOSAFtrackCreateRole takes its server id as a string.
        try
        {
            TrackServerDllImport.actionLogin(account, rolename, serverid, serverip, isSuccess, actTime);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 进入游戏世界
    /// </summary>
    public static void iOSTrackEnterGame()
    {
        try
        {
            TrackServerDllImport.enterGame();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 应用退出上报
    /// </summary>
    public static void iOSTrackActionExit(int actTime)
    {
        try
        {
            TrackServerDllImport.actionExit(actTime);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 游戏任意位置后台切换上报
    /// </summary>
    /// <param name="actTime">应用运行时间</param>
    public static void iOSTrackActionOffLine(int actTime)
    {
        try
        {
            TrackServerDllImport.actionOffLine(actTime);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    /// <summary>
    /// 后台切换至前台上报
    /// </summary>
    public static void iOSTrackActionOnStart()
    {
        try
        {
            TrackServerDllImport.actionOnStart();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void iOSTrackActionOnStop()
    {
        try
        {
            TrackServerDllImport.actionOnStop();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    /// <summary>
    /// 手机滞留帧率上报
    /// </summary>
    /// <param name="frame">帧率值</param>
    public static void iOSTrackSendDeviceFrame(int frame)
    {
        try
        {
            TrackServerDllImport.sendDeviceFrame(frame);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 业务操作事件
    /// </summary>
    /// <param name="eventid">1->新手教程阅读;2->分享行为;3->账号注册/密码找回;4->设置修改;5->充值页签触发</param>
    /// <param name="content">预留字段eventid->null.2->WeChat_firend WeChat_timeline,3->0/1,4->on/off,5->null.</param>
  	public static void iOSTrackActionEvent(int eventid,string content)
    {
        // eventid and content are forwarded untouched; the pairing described above is not
        // enforced, so any int and string are accepted.
        try
        {
            TrackServerDllImport.actionEvent(eventid, content);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

  	/// <summary>
    /// 初始化报错信息捕获
    /// </summary>
    /// <param name="errorUrl">服务器基本url</param>
    /// <param name="uploadFileUrl">上传Dump文件URL</param>
    /// <param name="nativeErrorUrl">脚本报错信息URL</param>
    public static void iOSTrackCrashInit(string errorUrl, string uploadFileUrl, string nativeErrorUrl, string gameid, string channelName,string rolename, string account, string channelid, bool enbaleSubmitPhoneNumber, string gameFilePath)
    {
        // All ten arguments are forwarded in declaration order, and enbaleSubmitPhoneNumber is
        // passed exactly as given.
        try
        {
            TrackServerDllImport.crashInitExceptionCatcher(errorUrl, uploadFileUrl, nativeErrorUrl, gameid, channelName, rolename, account, channelid, enbaleSubmitPhoneNumber, gameFilePath);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashSetAccount(string account)
    {
        // The account, role-name and scene-id setters each forward one string; the catch keeps
        // crash-reporting failures from reaching the caller.
        try
        {
            TrackServerDllImport.crashSetAccount(account);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashhSetRoleName(string rolename)
    {
        try
        {
            TrackServerDllImport.crashSetRoleName(rolename);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashSetSceneId(string sceneid)
    {
        try
        {
            TrackServerDllImport.crashSetSceneId(sceneid);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashTestNative()
    {
        // A managed exception thrown by this call is logged instead of surfacing, as in the other
        // wrappers.
        try
        {
            TrackServerDllImport.crashTestNative();
        } catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashTestIOS()
    {
        try
        {
            TrackServerDllImport.crashTestIOS();
        } catch(Exception e)
        {
            Debug.LogException(e);
        }
    }

    
    /// <summary>
    /// Upload URL comes first and file path second; sendKartunToServer below takes the same pair.
    /// </summary>
    public static void iOSTrackCrashSendUpdateInfo(string uploadUrl, string filePath)
    {
        try
        {
            TrackServerDllImport.sendUpdateInfo(uploadUrl,filePath);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSTrackCrashSendKartunToServer (string uploadUrl, string filePath)
    {
        try
        {
            TrackServerDllImport.sendKartunToServer(uploadUrl,filePath);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
  	
    public static void iOSTrackCrashUploadLogFile(string uploadUrl, string filename, string fileid, int type)
    {
        try
        {
            // type is forwarded as an int without range checks; uploadLogFileByZip adds zipsize
            // between fileid and type.
            TrackServerDllImport.uploadLogFile(uploadUrl,filename,fileid,type);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void iOSTrackCrashUploadLogFileByZip(string uploadUrl, string filename, string fileid, int zipsize, int type)
    {
        try
        {
            TrackServerDllImport.uploadLogFileByZip(uploadUrl, filename, fileid, zipsize, type);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void iOSAFtrackCreateRole(string serverId)
    {
        try
        {
            // Sends a server id to trackCreateRole, while iOStrackCreateRole sends a role id to
            // trackCreateRoleId; the two wrapper names differ only in letter case, so pick the
            // right one.
            TrackServerDllImport.trackCreateRole(serverId);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void iOStrackCreateRole(string roleId)
    {
        try
        {
            TrackServerDllImport.trackCreateRoleId(roleId);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void iOSAFtrackRoleLevel(int level)
    {
        try
        {
            // The level is forwarded unchanged.
            TrackServerDllImport.trackRoleLevel(level);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void ChannelTrackPurchase(string type, string name, string id, int num, string channel, string currency, int price, bool isSuccess)
    {
        try
        {
            // The eight purchase fields go through in declaration order; price is an int, so the
            // caller must convert any fractional amount before this call.
            TrackServerDllImport.ChannelTrackPurchase(type, name, id, num, channel, currency, price, isSuccess);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 记录游戏内玩家vip等级
    /// </summary>
    /// <param name="level">vip等级</param>
    /// <param name="roleId">角色ID</param>
    public static void trackVIPLevel(int level, string roleId)
    {
        try
        {
            // Unlike the role-level wrapper above, this one sends the role id along with the
            // level.
            TrackServerDllImport.trackVIPLevel(level, roleId);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
