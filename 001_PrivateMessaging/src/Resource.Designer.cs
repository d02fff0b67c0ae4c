#pragma warning disable 1591

namespace PrivateMessaging {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::PrivateMessaging.RSA.Resource.String.ApplicationName = global::PrivateMessaging.Resource.String.ApplicationName;
			global::PrivateMessaging.RSA.Resource.String.Hello = global::PrivateMessaging.Resource.String.Hello;
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int contact = 2130837504;
			
			// aapt resource value: 0x7f020009
			public const int contactsIconGrey = 2130837513;
			
			// aapt resource value: 0x7f020001
			public const int ic_account_box_black_24dp = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int ic_message_black_24dp = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int ic_send_black_24dp = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int Icon = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int logo = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int logoF = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int logoFinal = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int message = 2130837512;
			
			// aapt resource value: 0x7f02000a
			public const int messageIconGrey = 2130837514;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f05001d
			public const int AddContactListView = 2131034141;
			
			// aapt resource value: 0x7f05001e
			public const int AddContactSearchText = 2131034142;
			
			// aapt resource value: 0x7f050027
			public const int btnAddNewMessageOrContact = 2131034151;
			
			// aapt resource value: 0x7f050025
			public const int btnAuthenticateOnRegisterPage = 2131034149;
			
			// aapt resource value: 0x7f050024
			public const int btnRegisterOnRegisterPage = 2131034148;
			
			// aapt resource value: 0x7f050013
			public const int Image = 2131034131;
			
			// aapt resource value: 0x7f05002a
			public const int listRowItemAvatar = 2131034154;
			
			// aapt resource value: 0x7f050029
			public const int listRowItemSmallText = 2131034153;
			
			// aapt resource value: 0x7f050028
			public const int listRowItemText = 2131034152;
			
			// aapt resource value: 0x7f050026
			public const int lstViewData = 2131034150;
			
			// aapt resource value: 0x7f050010
			public const int Text = 2131034128;
			
			// aapt resource value: 0x7f050011
			public const int Text1 = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int Text2 = 2131034130;
			
			// aapt resource value: 0x7f05000b
			public const int btnIdentifyRegisterAuthenticate = 2131034123;
			
			// aapt resource value: 0x7f05000c
			public const int btnIdentifyRegisterRegister = 2131034124;
			
			// aapt resource value: 0x7f050002
			public const int btnNoNeedToAssignThis = 2131034114;
			
			// aapt resource value: 0x7f050005
			public const int btnSendMessage = 2131034117;
			
			// aapt resource value: 0x7f05000e
			public const int btnTabAction = 2131034126;
			
			// aapt resource value: 0x7f050007
			public const int imgSplashscreen = 2131034119;
			
			// aapt resource value: 0x7f050003
			public const int lblReceiverName = 2131034115;
			
			// aapt resource value: 0x7f05000f
			public const int list = 2131034127;
			
			// aapt resource value: 0x7f050001
			public const int lstPossibleContacts = 2131034113;
			
			// aapt resource value: 0x7f050004
			public const int lstReplyMessage = 2131034116;
			
			// aapt resource value: 0x7f05000d
			public const int pager = 2131034125;
			
			// aapt resource value: 0x7f050000
			public const int txtFilterPossibleContacts = 2131034112;
			
			// aapt resource value: 0x7f050009
			public const int txtIdentifyRegisterPin = 2131034121;
			
			// aapt resource value: 0x7f050008
			public const int txtIdentifyRegisterUsername = 2131034120;
			
			// aapt resource value: 0x7f050017
			public const int txtLinearLayoutHeader = 2131034135;
			
			// aapt resource value: 0x7f05001f
			public const int txtPinOnPinPage = 2131034143;
			
			// aapt resource value: 0x7f050020
			public const int txtPinOnPinPageInfo = 2131034144;
			
			// aapt resource value: 0x7f050022
			public const int txtPinOnRegisterPage = 2131034146;
			
			// aapt resource value: 0x7f050014
			public const int txtPinViewInformationText = 2131034132;
			
			// aapt resource value: 0x7f050015
			public const int txtPinViewPin = 2131034133;
			
			// aapt resource value: 0x7f05000a
			public const int txtRegistrationToken = 2131034122;
			
			// aapt resource value: 0x7f050023
			public const int txtRegistrationTokenOnRegisterPage = 2131034147;
			
			// aapt resource value: 0x7f050006
			public const int txtSendMessageTxt = 2131034118;
			
			// aapt resource value: 0x7f050016
			public const int txtSplashscreen = 2131034134;
			
			// aapt resource value: 0x7f050021
			public const int txtUsernameOnRegisterPage = 2131034145;
			
			// aapt resource value: 0x7f05001b
			public const int txtViewReplyMessageContent = 2131034139;
			
			// aapt resource value: 0x7f050018
			public const int txtViewReplyMessageReceived = 2131034136;
			
			// aapt resource value: 0x7f050019
			public const int txtViewReplyMessageRemove = 2131034137;
			
			// aapt resource value: 0x7f05001a
			public const int txtViewReplyMessageSubTitle = 2131034138;
			
			// aapt resource value: 0x7f05001c
			public const int txtViewRepyMessageLine = 2131034140;
			
			// aapt resource value: 0x7f05002b
			public const int viewpagerMainPageContent = 2131034155;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030009
			public const int AddContact = 2130903049;
			
			// aapt resource value: 0x7f030000
			public const int AddContactView = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int CreateMessageView = 2130903041;
			
			// aapt resource value: 0x7f03000a
			public const int IdentifyPin = 2130903050;
			
			// aapt resource value: 0x7f030002
			public const int IdentifyRegister = 2130903042;
			
			// aapt resource value: 0x7f03000b
			public const int ListRowItem = 2130903051;
			
			// aapt resource value: 0x7f030003
			public const int Main = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int MainFragment = 2130903044;
			
			// aapt resource value: 0x7f03000c
			public const int MainView = 2130903052;
			
			// aapt resource value: 0x7f030005
			public const int MessagesListLayout = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int PinView = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int SplashView = 2130903047;
			
			// aapt resource value: 0x7f03000d
			public const int SwipeListView = 2130903053;
			
			// aapt resource value: 0x7f030008
			public const int ViewReplyListLayout = 2130903048;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f040002
			public const int AddContact = 2130968578;
			
			// aapt resource value: 0x7f040001
			public const int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f040004
			public const int CreateContactText = 2130968580;
			
			// aapt resource value: 0x7f040003
			public const int CreateMessage = 2130968579;
			
			// aapt resource value: 0x7f040005
			public const int CreateMessageText = 2130968581;
			
			// aapt resource value: 0x7f040000
			public const int Hello = 2130968576;
			
			// aapt resource value: 0x7f040006
			public const int ServerUrl = 2130968582;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
