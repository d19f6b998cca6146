namespace ThirdPartyPlaceholder { }
