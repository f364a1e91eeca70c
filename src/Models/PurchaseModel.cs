using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using static WOK.Models.APIModel;

namespace WOK.Models
{
    public class PurchaseModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public InAppPurchasingModel InAppPurchasingModel;
        public BricksModel BricksModel;

        public Action<List<PayAsYouGoPackageData>> OnLoadedPayAsYouGoPackages;
        public Action<List<SubscriptionPackageData>> OnLoadedSubscriptionPackages;

        public List<PayAsYouGoPackageData> PayAsYouGoPackageData;
        public List<SubscriptionPackageData> SubscriptionPackageData;

        private SubscriptionStatusData SubscriptionStatusData = new SubscriptionStatusData();

        public SubscriptionStatusData GetSubscriptionStatusData => SubscriptionStatusData;

        private PayAsYouGoPackageData selectedPayAsYouGoPackage;
        private SubscriptionPackageData selectedSubscriptionPackage;

        private PayAsYouGoPackageData lastPurchasePayAsYouGoPackage;

        public PayAsYouGoPackageData LastPurchasePackage => lastPurchasePayAsYouGoPackage;

        string businessCode;

        public string BusinessCode => businessCode;

        public Action<string> OnApplyBusinessCode;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }
        public void GetPayAsYouGoPackages(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetPayAsYouGoPackages((response) =>
            {
                PayAsYouGoPackageData = response.ResponseData.PayAsYouGoPackageData;

                OnLoadedPayAsYouGoPackages?.Invoke(PayAsYouGoPackageData);

                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void GetSubscriptionPackages(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetSubscriptionPackages((response) =>
            {
                SubscriptionPackageData = response.ResponseData.SubscriptionPackageData;

                OnLoadedSubscriptionPackages?.Invoke(SubscriptionPackageData);

                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
        public void GetSubscriptionStatus(Action OnSuccess, Action<string> OnFailed)
        {
            CheckTrialStatus(isEligible =>
            {

                APIModel.GetSubscriptionStatus((response) =>
                {
                    Debug.Log(response.ResponseData.SubscriptionStatusData.IsSubscribed);

                    SubscriptionStatusData = response.ResponseData.SubscriptionStatusData;

                    SubscriptionStatusData.IsTrialEligible = isEligible;

                    OnSuccess?.Invoke();

                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }, (error) => {

                OnFailed?.Invoke(error);
            });

        }
        public void BuyPayAsYouGo(Action OnSuccess, Action<string> OnFailed)
        {
            GeneratePaymentURLRequest request = new GeneratePaymentURLRequest()
            {
                BricksQty = selectedPayAsYouGoPackage.BrickQty,
                ProductId = selectedPayAsYouGoPackage.ProductId,
                Platform = Constant.Platform,
                OrganizationCode = businessCode
            };

            APIModel.GeneratePaymentURL(request, (response) =>
            {
                DeleteBusinessCode();

                if(!string.IsNullOrEmpty(response.ResponseData.CheckOutURL))
                {
                    Application.OpenURL(response.ResponseData.CheckOutURL);
                }

                OnSuccess?.Invoke();
            }, (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }
        public void BuySubscription(bool isTrial, Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            GenerateSubscriptionPaymentURLRequest request = new GenerateSubscriptionPaymentURLRequest()
            {
               
                BricksQty = 1,
                ProductId = selectedSubscriptionPackage.ProductId,
                Platform = Constant.Platform
            };

            APIModel.GenerateSubscriptionPaymentURL(request, (response) =>
            {
                if (!string.IsNullOrEmpty(response.ResponseData.CheckOutURL))
                {
                    Application.OpenURL(response.ResponseData.CheckOutURL);
                }

                OnSuccess?.Invoke();
            }, (error) =>
            {
                OnFailed?.Invoke(error);
            });

        }

        public void ActiveSubscription(Action OnSuccess, Action<string> OnFailed)
        {
            if(SubscriptionStatusData.Provider != Constant.STRIPE)
            {

                ActiveSubscriptionRequest request = new ActiveSubscriptionRequest()
                {
#if UNITY_IOS
                    Receipt = "N/A"
#endif
                };

                APIModel.ActiveSubscription(request, (response) =>
                {
                   
                    BricksModel.UpdateBricksData(() =>
                    {
                        OnSuccess?.Invoke();
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                    

                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                //deaactive trial
                APIModel.DeactivateStripeTrialSubscription((response) =>
                {
                    BricksModel.UpdateBricksData(() =>
                    {
                        OnSuccess?.Invoke();
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });

            }
        }
        public void ChangeSubscription(Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            if (SubscriptionStatusData.Provider != Constant.STRIPE)
            {
                InAppPurchasingModel.BuySubscription(selectedSubscriptionPackage.ProductId, (savedReceipt) =>
                {

                    ChangeSubscriptionRequest request = new ChangeSubscriptionRequest()
                    {

                        Platform = Constant.Platform,
                        Receipt = savedReceipt,

                    };

                    APIModel.ChangeSubscription(request, (response) =>
                    {
                       

                        BricksModel.UpdateBricksData(()=>
                        {
                            OnSuccess?.Invoke();
                        }, (error) =>
                        {
                            OnFailed?.Invoke(error);
                        });
                       

                    }, (error) => {

                        Debug.LogError(error);
                        OnFailed?.Invoke(error);
                    });

                    InAppPurchasingModel.Reset();
                },
                (downgradeProductId) =>
                {
                    DowngradeSubscription(downgradeProductId, () =>
                    {
                        OnDowngradeSuccess?.Invoke();
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                    InAppPurchasingModel.Reset();
                },
                (error) =>
                {
                    InAppPurchasingModel.Reset();
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                ChangeStripeSubscriptionRequest request = new ChangeStripeSubscriptionRequest()
                {
                    ProductId = selectedSubscriptionPackage.ProductId,
                    Platform = Constant.Platform,
                    Quantity = 1,
                };

                APIModel.ChangeStripeSubscription(request, (response) =>
                {

                    BricksModel.UpdateBricksData(() =>
                    {
                        OnSuccess?.Invoke();
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });

                }, (error) =>
                {

                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }
           
        }
        /// <summary>
        /// Only Support REVENUECAT (PlayStore + AppStore)
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="OnSuccess"></param>
        public void DowngradeSubscription(string productId, Action OnSuccess, Action<string> OnFailed)
        {
            DowngradeSubscriptionRequest request = new DowngradeSubscriptionRequest()
            {

                ProductId = productId
            };

            APIModel.DowngradeSubscription(request, (response) =>
            {

                OnSuccess?.Invoke();
            }, (error) =>
            {

                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void CancelSubscriptionPlan(Action OnSuccess, Action<string> OnFailed)
        {
            if (SubscriptionStatusData.Provider == Constant.STRIPE)
            {
                APIModel.CancelSubscribtion((response) =>
                {
                    OnSuccess?.Invoke();
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                Debug.Log("Subscription settings not supported on this platform.");
            }
        }

        public void CheckTrialStatus(Action<bool> OnSuccess, Action<string> OnFailed)
        {
            APIModel.CheckTrialStatus((response) =>
            {
                OnSuccess?.Invoke(response.ResponseData.info.IsEligible);

            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);

            });
        }

        public void SetPayAsYouGoPackage(string productId)
        {
            selectedPayAsYouGoPackage = null;

            if (!string.IsNullOrEmpty(productId))
            {
                PayAsYouGoPackageData data = PayAsYouGoPackageData.Find(x => x.ProductId == productId);

                if (data != null) selectedPayAsYouGoPackage = data;
            }
        }

        public void SetSubscriptionPackage(string productId)
        {
            selectedSubscriptionPackage = null;
            if (!string.IsNullOrEmpty(productId))
            {
                SubscriptionPackageData data = SubscriptionPackageData.Find(x => x.ProductId == productId);

                if (data != null) selectedSubscriptionPackage = data;
            }
        }
        public void ValidateBusinessCode(string code, Action OnSuccess, Action<string> OnFailed)
        {
            ValidateCodeRequest request = new ValidateCodeRequest()
            {
                Code = code
            };

            APIModel.ValidateCode(request, (response) =>
            {
                if (response.ResponseData.Validation.IsValid == true)
                {
                    businessCode = code;
                    OnSuccess?.Invoke();

                    OnApplyBusinessCode?.Invoke(businessCode);

                }
                else
                {
                    DeleteBusinessCode();
                    OnFailed?.Invoke("Not Validate Code");
                }

            }, (error) =>
            {
                DeleteBusinessCode();
                OnFailed?.Invoke(error);
            });
        }

        public void DeleteBusinessCode()
        {
            businessCode = string.Empty;

            OnApplyBusinessCode?.Invoke(businessCode);
        }

        public void Reset()
        {
            selectedPayAsYouGoPackage = null;
            selectedSubscriptionPackage = null;
        }
    }
}
