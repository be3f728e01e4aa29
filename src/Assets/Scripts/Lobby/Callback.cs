// The popups' answer callback, also named outside the Popup classes ( NoticeParam )
global using Callback = Popup.Callback;
