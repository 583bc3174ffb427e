// The pages write EventsManager.MsgEvent.*: EventsManager is the business layer's event namespace.
global using EventsManager = DALLALIN.RENRIRA.Android.Business.EventsManager;
