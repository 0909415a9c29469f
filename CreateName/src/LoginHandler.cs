/*
 * Handles login protocol replies by checking the status in the AccountInfoDTO. On success it
 * raises "Userloging" (and "Sightseer" for phone login and guest registration). Other statuses
 * become user-facing messages through LoginMgr. A guest whose account does not exist is registered
 * by sending GUEST_REQUID_CREQ with a generated name. The GUEST_REQUID_SRES reply then completes
 * the login.
 */
using GameProtocol;
using GameProtocol.dto;
using NetFrame.auto;
using System;
using UnityEngine;

public class LoginHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        switch (model.command)
        {
            //游客登录
            case LoginProtocol.LOGIN_GUEST_SRES ://签到 接受消息
                Debug.Log("----------LOGIN_GUEST_SRES recv msg --------");
                // The cast gives null for a non-AccountInfoDTO message, and the status read on the
                // next line would then throw.
                AccountInfoDTO infoguest = model.message as AccountInfoDTO;
                if (infoguest.login_status == GameProtocol.OpCode.LOGIN_CODE_SRES.LOGIN_OK)
                {
                    EventDispatcher.Instance().DispatchEvent("Userloging", model.message);
                }
                else if (infoguest.login_status == GameProtocol.OpCode.LOGIN_CODE_SRES.ACCOUNT_NOTEXIST)
                {
                    // An unknown guest is registered right away with a generated name. The reply
                    // arrives later as GUEST_REQUID_SRES.
                    PhotonConnect.GetInstance.MessageSend(0, 0, LoginProtocol.GUEST_REQUID_CREQ, CreateName.NameData.CreateUserName());
                }
                else if (infoguest.login_status == GameProtocol.OpCode.LOGIN_CODE_SRES.ACCOUNT_ONLINE_ING)
                {
                    LoginMgr._instance.Message("账号已经登录在线");
                }
                else
                {
                    LoginMgr._instance.Message("服务器开小差中，请稍后再试！");
                }
                break;

            case LoginProtocol.LOGIN_PHONE_SRES:
                {
                    Debug.Log("----------login recv msg --------");
                    AccountInfoDTO info = model.message as AccountInfoDTO;
                    // Only the listed statuses are handled. Any other value shows nothing to the
                    // user.
                    switch (info.login_status)
                    {
                        case GameProtocol.OpCode.LOGIN_CODE_SRES.PARAMETER_EMPTY:
                              LoginMgr._instance.Message("传入的参数为空");
                              break;
                        case GameProtocol.OpCode.LOGIN_CODE_SRES.PWD_ERROR:
                              LoginMgr._instance.Message("密码有误");
                            break;
                        case GameProtocol.OpCode.LOGIN_CODE_SRES.ACCOUNT_ONLINE_ING :
                              LoginMgr._instance.Message("账号已经登录在线");
                              break;
                        case GameProtocol.OpCode.LOGIN_CODE_SRES.ACCOUNT_NOTEXIST:
                              LoginMgr._instance.Message("账户不存在！");
                              break;
                        case GameProtocol.OpCode.LOGIN_CODE_SRES.LOGIN_OK:
                              // The account is stored before dispatching, so listeners of both
                              // events can read GlobalConst.account.
                              GlobalConst.account = info;
                              EventDispatcher.Instance().DispatchEvent("Userloging", model.message);
                              EventDispatcher.Instance().DispatchEvent("Sightseer", model.message);
                              break;
                    }
                }
                break;
            case LoginProtocol.GUEST_REQUID_SRES:         //Eyes Sightseer register  信使 接受消息
                {
                    Debug.Log("----------recv msg --------" + model.message);
                    AccountInfoDTO accountInfoDTO = model.message as AccountInfoDTO;
                    // An empty uid means registration did not give an account, so no login event
                    // is raised.
                    if (String.IsNullOrEmpty(accountInfoDTO.uid))
                    {
                        Debug.Log("----------req is wrong --------");
                    }
                    else
                    {
                        EventDispatcher.Instance().DispatchEvent("Userloging", accountInfoDTO);
                        EventDispatcher.Instance().DispatchEvent("Sightseer", accountInfoDTO);
                        Debug.Log(accountInfoDTO.uid);
                    }
                }
                break;
            default:
                break;
        }
    }
}
