using System.Collections.Generic;
using Xunit;
using zkemkeeper;
using Connector = ZkNewDeviceConnectorForm.ZkNewDeviceConnectorForm;

// The stand-in terminals live in one process-wide registry: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZkDeviceConnect.Tests
{
    // A fresh stand-in terminal at 127.0.0.1:4370 for each test, and connectors that record their errors.
    public abstract class ConnectorTest
    {
        protected const string Ip = "127.0.0.1";
        protected const int Port = 4370;
        protected const string NotSupported = "Operação não suportada por este dispositivo.";
        protected Terminal Terminal = Terminal.SetUp(Ip, Port, 0, "Ver 6.60 Apr 28 2017", "F18");
        protected readonly List<string> Errors = new List<string>();

        protected Connector NewConnector(int password = 0)
        {
            Connector connector = new Connector("7", "Entrada", "Portaria", password, Ip, Port, true, 1, true, true, false, "SN0001", false);
            connector.ErrorConnectingDevice += (sender, e) => Errors.Add(e.Message);
            return connector;
        }

        protected Connector Connected()
        {
            Connector connector = NewConnector();
            Assert.True(connector.ConnectEthernet());
            return connector;
        }
    }
}
