/*
 * Declares callback types for new assets, timer expiry, failed logins, logout, and landmark,
 * scheduler and sign-up requests. Each failure callback receives the Exception. Success callbacks
 * carry nothing, an object or a TLandmark.
 */
using System;
using DALVERO;

namespace LLDataManager
{
    public delegate void NewAssetAdded(Int64 assetId);

    public delegate void TimerExpireNotifer(Int64 assetId);

    public delegate void LoginThreeAttemptFailed();

    public delegate void LogoutRequestDelegate();

    public delegate void LandmarksReqCompleteNotifier();

    public delegate void LandmarksFailWithException(Exception ee);

    public delegate void LandmarksReqSuccessNotifier();

    public delegate void LandmarksReqSuccessNotifierWithObject(object result);

    public delegate void LandmarksReqSuccessWithLandmarkNotifier(TLandmark landmark);

    public delegate void SchedulerReqSuccessNotifier();

    public delegate void SchedulerReqFailWithException(Exception ee);

    public delegate void SchedulerUpdateDelegate();


    /// <summary>
    /// The result arrives as a plain object, so handlers must cast it.
    /// </summary>
    public delegate void SignupManagerReqSuccessNotifier(Object obj);

    public delegate void SignupManagerReqFailWithException(Exception ee);

}
