// The program's AppContext is the business library's one, not System.AppContext.
global using AppContext = Zenritro.ZENLELIX.Business.AppContext;
